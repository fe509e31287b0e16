using System;
using UnityEngine;

// dotnet run --project example -- [SCENE [LANGUAGE [PLATFORM]]]: loads SCENE (system language English and a Windows player
// unless given, e.g. "cynotia_1_title Korean Android"), then runs one command a line from standard input (see Host.Exec).
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : Host.DefaultScene;
		try
		{
			var lang = args.Length > 1 ? Enum.Parse<SystemLanguage>(args[1], true) : SystemLanguage.English;
			var platform = args.Length > 2 ? Enum.Parse<RuntimePlatform>(args[2], true) : RuntimePlatform.WindowsPlayer;
			Host.Start(scene, platform, lang);
		}
		catch (Exception e) { Console.WriteLine("error: " + e.Message); return 1; }
		Console.WriteLine("loaded " + scene + "; commands: click press release PATH, tap PATH, touch X Y, set PATH VALUE, submit PATH, key KEYCODE, axis NAME VALUE, mouse X Y, screen W H, pause on|off, wait SECONDS, step SECONDS, show, inspect PATH, load SCENE, quit");
		bool echo = Console.IsInputRedirected;
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (echo && line.Trim() != "") Console.WriteLine("> " + line.Trim());
			foreach (var l in Host.Exec(line)) Console.WriteLine(l);
		}
		return 0;
	}
}
