// Stand-in for UnityEngine Application, Time, Screen, Debug (engine core): plain stand-in; values set by the host, Debug writes lines to standard output.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static bool isPlaying { get; internal set; }
		public static RuntimePlatform platform { get; private set; }
		public static SystemLanguage systemLanguage { get; private set; }
		public static string dataPath { get; private set; }
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate { get; set; }
		static Application() => Reset();

		internal static void Reset()
		{
			platform = RuntimePlatform.WindowsEditor; systemLanguage = SystemLanguage.English;
			dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets"); loadedLevelName = ""; loadedLevel = 0; targetFrameRate = -1;
		}
		public static void SetPlatform(RuntimePlatform p) => platform = p;
		public static void SetSystemLanguage(SystemLanguage l) => systemLanguage = l;
		public static void SetDataPath(string path) => dataPath = path;

		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); PlayerLoop.LoadAsync(name, op); return op; }
		/// <summary>
		/// Only prints the URL, whereas Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);
		// Writes the (blank) screen as a PNG, as Texture2D.ReadPixels reads it.
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			// superSize is ignored here. Unity multiplies the capture resolution by it when it is
			// above one.
			var t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			File.WriteAllBytes(filename, t.EncodeToPNG());
			Console.Out.WriteLine("CaptureScreenshot: " + filename);
		}
	}

	public sealed class Time
	{
		internal static double t, ft, rt;
		internal static float dt, udt, fdt, scale;
		internal static int frames;
		internal static bool inFixed;
		static Time() => Reset();
		internal static void Reset() { t = ft = rt = 0; dt = udt = 0f; fdt = 0.02f; scale = 1f; frames = 0; inFixed = false; }
		internal static void Advance(float d) { frames++; udt = d; rt += d; dt = d * scale; t += dt; }

		public static float time => (float)(inFixed ? ft : t);
		public static float deltaTime => inFixed ? fdt : dt;
		public static float fixedDeltaTime { get => fdt; set => fdt = value; }
		public static float fixedTime => (float)ft;
		public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
		public static float unscaledDeltaTime => udt;
		/// <summary>
		/// Grows only by the steps passed to Advance, not with wall-clock time as in Unity, so the
		/// Photon ping and send-rate timing follow the host's frames.
		/// </summary>
		public static float realtimeSinceStartup => (float)rt;
		public static int frameCount => frames;
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// fullscreen is ignored here.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
		internal static void Reset() { SetResolution(1280, 720, false); sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Debug
	{
		static void Write(string prefix, object m) => Console.Out.WriteLine(prefix + (m ?? "Null"));
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogException(Exception e) => Write("Exception: ", e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
		/// <summary>
		/// DrawLine and DrawRay draw nothing here, while Unity shows them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
