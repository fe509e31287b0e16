using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The host's part: starts a scene, runs typed commands between loop steps, and reports what the player sees.
public static class Host
{
	public const string DefaultScene = "cynotia_1_title";
	public const float StepAfterCommand = 0.1f;
	static float step = StepAfterCommand;   // "step SECONDS" changes it, e.g. for a double tap quicker than 0.1 s

	class HostError : Exception { public HostError(string m) : base(m) { } }

	/// <summary>Clears the engine, sets platform and language, registers every scene and loads SCENE.</summary>
	public static void Start(string scene = DefaultScene, RuntimePlatform platform = RuntimePlatform.WindowsPlayer,
		SystemLanguage language = SystemLanguage.English)
	{
		PlayerLoop.Reset();
		step = StepAfterCommand;
		Application.SetPlatform(platform);
		Application.SetSystemLanguage(language);
		Application.SetDataPath(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "example_data", "Assets")).FullName);   // captures land beside it, not in the repo
		Scenes.Register();
		Load(scene);
	}

	static void Load(string scene)
	{
		if (!Scenes.Names.Contains(scene)) throw new HostError("no scene '" + scene + "' (scenes: " + string.Join(", ", Scenes.Names) + ")");
		PlayerLoop.LoadScene(scene);
		for (int i = 0; i < 5; i++) PlayerLoop.Frame();
	}

	/// <summary>Runs one command line; returns the lines to print (errors as one "error: ..." line).</summary>
	public static List<string> Exec(string line)
	{
		var outp = new List<string>();
		line = line.Trim();
		if (line.StartsWith("#")) return outp;
		int sp = line.IndexOf(' ');
		string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		try
		{
			switch (cmd)
			{
				case "": case "quit": return outp;
				case "show": return Show();
				case "inspect": return Inspect(Need(arg));
				case "wait": PlayerLoop.Run(Num(arg)); return outp;
				case "step": step = Num(arg); return outp;
				case "load": Load(arg); return outp;
				case "click": UICamera.Click(Need(arg)); break;
				case "press": UICamera.Press(Need(arg), true); break;
				case "release": UICamera.Press(Need(arg), false); break;
				case "tap": Tap(Need(arg)); break;
				case "set": Set(arg); break;
				case "submit": UICamera.Submit(Need(arg)); break;
				case "key":
					if (!Enum.TryParse<KeyCode>(arg, true, out var key)) throw new HostError("no KeyCode '" + arg + "'");
					Input.PressKey(key);
					break;
				case "axis":
					int k = arg.LastIndexOf(' ');
					if (k < 0) throw new HostError("usage: axis NAME VALUE");
					Input.SetAxis(arg.Substring(0, k).Trim(), Num(arg.Substring(k + 1)));
					break;
				case "mouse":
					var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (xy.Length != 2) throw new HostError("usage: mouse X Y");
					Input.SetMousePosition(new Vector3(Num(xy[0]), Num(xy[1]), 0));
					break;
				case "screen":   // the device's screen size; scripts read it from their next Start (e.g. after "load")
					var wh = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (wh.Length != 2) throw new HostError("usage: screen WIDTH HEIGHT");
					Screen.SetResolution((int)Num(wh[0]), (int)Num(wh[1]), true);
					break;
				case "touch":   // one finger on the screen point X Y (from the bottom left) for one frame
					var t = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (t.Length != 2) throw new HostError("usage: touch X Y");
					Input.SetTouches(new Touch { position = new Vector2(Num(t[0]), Num(t[1])) });
					PlayerLoop.Frame();
					Input.SetTouches();
					break;
				case "pause":   // the app goes to the background (on) and comes back (off)
					if (arg != "on" && arg != "off") throw new HostError("usage: pause on|off");
					PlayerLoop.Broadcast("OnApplicationPause", arg == "on");
					break;
				default: throw new HostError("unknown command '" + cmd + "' (click press release tap touch set submit key axis mouse screen pause wait step show inspect load quit)");
			}
			PlayerLoop.Run(step);
		}
		catch (HostError e) { outp.Add("error: " + e.Message); }
		catch (Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			outp.Add("error: " + e.GetType().Name + ": " + e.Message);
		}
		return outp;
	}

	static float Num(string s)
	{
		if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) throw new HostError("not a number: '" + s + "'");
		return f;
	}

	static GameObject Need(string path)
	{
		if (path == "") throw new HostError("missing PATH");
		return Find(path) ?? throw new HostError(Ambiguous(path) ?? "no object '" + path + "'");
	}

	// "set PATH VALUE": what dragging a slider or scroll bar, or typing into an input, ends with.
	static void Set(string arg)
	{
		for (int i = arg.IndexOf(' '); i > 0; i = arg.IndexOf(' ', i + 1))
		{
			var go = Find(arg.Substring(0, i));
			if (!go) continue;
			string v = arg.Substring(i + 1).Trim();
			var bar = go.GetComponent<UIProgressBar>();
			var input = go.GetComponent<UIInput>();
			if (bar) bar.value = Num(v);
			else if (input) input.value = v;
			else throw new HostError(go.name + " has no UISlider, UIScrollBar or UIInput");
			return;
		}
		throw new HostError("usage: set PATH VALUE (no object found in '" + arg + "')");
	}

	static void Tap(GameObject go)
	{
		var cam = Camera.main;
		if (!cam) throw new HostError("no main camera");
		Input.SetMousePosition(cam.WorldToScreenPoint(go.transform.position));
		Input.SetMouseButton(0, true);
		PlayerLoop.Frame();
		Input.SetMouseButton(0, false);
		PlayerLoop.Frame();
	}

	// ---- finding objects ----

	/// <summary>Root objects of the live scene (and kept objects), in creation order.</summary>
	public static List<Transform> Roots() =>
		UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().ToList();

	/// <summary>Every live object, active or not, depth first from each root.</summary>
	public static List<Transform> All()
	{
		var list = new List<Transform>();
		void Walk(Transform t) { list.Add(t); for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i)); }
		foreach (var r in Roots()) Walk(r);
		return list;
	}

	public static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

	/// <summary>"a/b/c" from a root (or from a uniquely named object), or a unique name anywhere (active objects first; "name#N" the N-th active one). Null if none or ambiguous.
	/// A part "b[N]" is the Nth child named b (from 0), for rows cloned from one prefab.</summary>
	public static GameObject Find(string path)
	{
		var parts = path.Split('/');
		Transform t = Roots().FirstOrDefault(r => r.name == parts[0]) ?? ByName(parts[0]);
		for (int i = 1; t && i < parts.Length; i++)
		{
			int b = parts[i].LastIndexOf('['), n = 0;
			if (b > 0 && parts[i].EndsWith("]") && int.TryParse(parts[i].Substring(b + 1, parts[i].Length - b - 2), out n)) parts[i] = parts[i].Substring(0, b);
			t = t.Cast<Transform>().Where(k => k.name == parts[i]).Skip(n).FirstOrDefault();
		}
		return t ? t.gameObject : null;
	}

	// "name#N": the N-th active object of that name (rows made from one prefab share a name).
	static Transform ByName(string name)
	{
		int k = name.LastIndexOf('#');
		if (k > 0 && int.TryParse(name.Substring(k + 1), out var n))
			return All().Where(t => t.name == name.Substring(0, k) && t.gameObject.activeInHierarchy).ElementAtOrDefault(n - 1);
		var hits = All().Where(t => t.name == name).ToList();
		var active = hits.Where(t => t.gameObject.activeInHierarchy).ToList();
		return active.Count == 1 ? active[0] : active.Count == 0 && hits.Count == 1 ? hits[0] : null;
	}

	static string Ambiguous(string path)
	{
		var name = path.Split('/')[0];
		var hits = All().Where(t => t.name == name).ToList();
		return hits.Count > 1 ? "'" + name + "' is not unique (" + hits.Count + "; NAME#N picks one): " + string.Join(", ", hits.Take(5).Select(PathOf)) + (hits.Count > 5 ? ", ..." : "") : null;
	}

	// ---- what the player sees ----

	/// <summary>The scene's name, every active label and text mesh ("path = \"text\"", with the alpha when below 1), then the open popups.</summary>
	public static List<string> Show()
	{
		var o = new List<string> { "scene: " + Application.loadedLevelName };
		var all = All().Where(t => t.gameObject.activeInHierarchy).ToList();
		foreach (var t in all)
		{
			var lb = t.GetComponent<UILabel>();
			if (lb && lb.enabled && !string.IsNullOrEmpty(lb.text)) o.Add(PathOf(t) + " = " + Quote(lb.text) + AlphaNote(t));
			var tm = t.GetComponent<TextMesh>();
			if (tm && !string.IsNullOrEmpty(tm.text)) o.Add(PathOf(t) + " = " + Quote(tm.text) + " (3D text)");
		}
		var popups = all.Where(t => t.name.StartsWith("popup_")).Select(t => t.gameObject).ToList();
		if (JPopup.instance && JPopup.instance.activePopups != null)
			popups.AddRange(JPopup.instance.activePopups.Where(g => g && g.activeInHierarchy && !popups.Contains(g)));
		foreach (var p in popups) o.Add("popup: " + PathOf(p.transform));
		return o;
	}

	static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";

	// NGUI multiplies the alpha of every widget and panel above a widget.
	static string AlphaNote(Transform t)
	{
		float a = 1;
		for (var p = t; p; p = p.parent) foreach (var r in p.GetComponents<UIRect>()) a *= r.alpha;
		return a < 0.995f ? " (alpha " + a.ToString("0.00", CultureInfo.InvariantCulture) + ")" : "";
	}

	// ---- inspect ----

	static readonly HashSet<Type> EngineBases = new HashSet<Type> { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(GameObject) };
	static readonly HashSet<string> TransformShown = new HashSet<string> { "localPosition", "localEulerAngles", "localScale", "position", "childCount" };

	/// <summary>For each component of the object: a "[Type]" line, then one "  member = value" line per public field (and public property of the component's own classes).</summary>
	public static List<string> Inspect(GameObject go)
	{
		var o = new List<string> { PathOf(go.transform) + (go.activeInHierarchy ? "" : " (inactive)") };
		foreach (var c in go.GetComponents<Component>())
		{
			if (!c) continue;
			var type = c.GetType();
			o.Add("[" + type.FullName + "]" + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				o.Add("  " + f.Name + " = " + Value(() => f.GetValue(c)));
			foreach (var p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				if (p.CanRead && p.GetIndexParameters().Length == 0 && !EngineBases.Contains(p.DeclaringType) && !p.IsDefined(typeof(ObsoleteAttribute))
					&& (!(c is Transform) || TransformShown.Contains(p.Name)))
					o.Add("  " + p.Name + " = " + Value(() => p.GetValue(c)));
		}
		return o;
	}

	static string Value(Func<object> get)
	{
		try { return Format(get(), 0); }
		catch (Exception e) { return "(" + (e.InnerException ?? e).GetType().Name + ")"; }
	}

	public static string Format(object v, int depth)
	{
		switch (v)
		{
			case null: return "null";
			case string s: return Quote(s);
			case Texture x when x: return x.name + " (" + x.GetType().Name + " " + x.width + "x" + x.height + ")";
			case UnityEngine.Object u: return u ? u.name + " (" + u.GetType().Name + ")" : "null (destroyed " + u.GetType().Name + ")";
			case EventDelegate ed: return ed.target ? ed.target.name + "." + ed.methodName : "(code)";
			case Delegate d: return string.Join(" + ", d.GetInvocationList().Select(x => x.Method.Name));
			case IFormattable f when v.GetType().IsPrimitive || v is Enum || v is decimal: return f.ToString(null, CultureInfo.InvariantCulture);
			case bool or char: return v.ToString();
			case IEnumerable e:
				var items = e.Cast<object>().ToList();
				if (depth >= 4) return "[" + items.Count + " items]";
				return "[" + string.Join(", ", items.Take(12).Select(x => Format(x, depth + 1))) + (items.Count > 12 ? ", ... " + items.Count + " items" : "") + "]";
		}
		var t = v.GetType();
		if (t.IsValueType || t.Namespace == "UnityEngine") return Convert.ToString(v, CultureInfo.InvariantCulture);
		if (depth >= 4) return "{...}";
		return "{" + string.Join(", ", t.GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
	}
}
