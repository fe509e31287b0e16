// Stand-in for the Unity player loop (engine core): plain stand-in with a host API; runs frames, messages, coroutines, destroys and scene loads as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		/// <summary>
		/// Frame drives one engine frame. It finishes queued async scene loads and starts new
		/// scripts. It then runs as many fixed steps as the fixed clock lags behind Time.t,
		/// followed by Update, coroutines, tween and network ticks, LateUpdate, camera renders, due
		/// destroys and input clearing. objects, scripts and coroutines are the shared registries
		/// that GameObject, Object and Coroutine feed. Messages are found by name through
		/// reflection, cached per type and name, and matched to their arguments by Fit. While Build
		/// runs, Activate only queues Behaviours in pending, so Awake and OnEnable come after the
		/// scene code returns.
		/// </summary>
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> scripts = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object o, double t)> doomed = new List<(Object, double)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly List<(string name, AsyncOperation op)> asyncLoads = new List<(string, AsyncOperation)>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly object[] none = new object[0];
		static List<Behaviour> pending;
		static bool levelLoaded;
		/// <summary>Exceptions thrown by scripts (the engine logs them and goes on).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		static partial void PhysicsStep(float dt);
		static partial void PhysicsReset();
		static partial void TweenTick();
		static partial void TweenReset();
		static partial void NetworkTick();
		static partial void NetworkReset();
		static partial void UiReset();

		public static void Frame(float dt = 1f / 60f)
		{
			Application.isPlaying = true;
			Time.Advance(dt);
			foreach (var (name, op) in asyncLoads.ToArray()) { asyncLoads.RemoveAt(0); LoadScene(name); op.isDone = true; }
			StartPhase();
			while (Time.fixedDeltaTime > 0f && Time.ft + Time.fixedDeltaTime <= Time.t + 1e-7)
			{
				Time.ft += Time.fixedDeltaTime;
				Time.inFixed = true;
				try { Phase("FixedUpdate"); PhysicsStep(Time.fixedDeltaTime); Resume(true); }
				finally { Time.inFixed = false; }
			}
			StartPhase();
			Phase("Update");
			foreach (Animator a in Live(typeof(Animator))) if (a.enabled) a.RootMotion();
			Resume(false);
			TweenTick();
			NetworkTick();
			Phase("LateUpdate");
			foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled) c.Render();
			FlushDestroys();
			Input.EndFrame();
		}

		public static void Run(float seconds, float dt = 1f / 60f) { for (int n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) Frame(dt); }

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
			objects.Clear(); scripts.Clear(); coroutines.Clear(); doomed.Clear(); scenes.Clear(); sceneNames.Clear(); asyncLoads.Clear(); Errors.Clear();
			pending = null; levelLoaded = false; Application.isPlaying = true;
			Random.Reseed();   // a fresh engine draws the same random numbers again, so runs repeat whatever ran before
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); Resources.Reset(); PlayerPrefs.Reload();
			PhysicsReset(); TweenReset(); NetworkReset(); UiReset();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; if (!sceneNames.Contains(name)) sceneNames.Add(name); }

		/// <summary>Loads a registered scene now: drops what DontDestroyOnLoad does not keep, builds, wakes the new scripts, sends OnLevelWasLoaded.</summary>
		public static void LoadScene(string name)
		{
			Application.isPlaying = true;
			if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Level '" + name + "' couldn't be loaded: no scene registered under that name."); return; }
			foreach (var g in objects.ToArray()) if (!g.destroyed && !g.isAsset && g.transform.p is null && !g.keep) Kill(g);
			Build(build, () =>
			{
				Application.loadedLevelName = name;
				Application.loadedLevel = sceneNames.IndexOf(name);
			});
			if (levelLoaded) Broadcast("OnLevelWasLoaded", Application.loadedLevel);
			levelLoaded = true;
			FlushDestroys();
		}
		internal static void LoadAsync(string name, AsyncOperation op) => asyncLoads.Add((name, op));

		// Runs build with Awake/OnEnable deferred until it returns (so fields can be set first).
		static void Build(Action build, Action before)
		{
			Application.isPlaying = true;
			var saved = pending;
			var mine = pending = new List<Behaviour>();
			try { build(); } finally { pending = saved; }
			before?.Invoke();
			foreach (var b in mine) Activate(b);
		}

		/// <summary>Marks a tree as an asset (prefab): no messages, not found, survives scene loads.</summary>
		public static void Asset(GameObject root)
		{
			foreach (var t in Subtree(root.transform))
				foreach (var c in t.go.comps) { t.go.isAsset = true; StopAll(c); if (c is Behaviour b) pending?.Remove(b); }
		}
		static IEnumerable<Transform> Subtree(Transform t) { yield return t; foreach (var k in t.kids.ToArray()) foreach (var x in Subtree(k)) yield return x; }

		/// <summary>Sends a message to every script on every active scene object (as Photon's SendMonoMessage does).</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (var b in scripts.ToArray())
				if (b is MonoBehaviour && b.awoken && !b.destroyed && !b.go.isAsset && b.go.activeInHierarchy) Call(b, message, args ?? none);
		}

		internal static IEnumerable<Object> Live(Type type)
		{
			foreach (var g in objects.ToArray())
			{
				if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static bool Runs(Behaviour b) => !b.destroyed && b.enabledF && b.awoken && !b.go.isAsset && b.go.activeInHierarchy;
		static void StartPhase() { foreach (var b in scripts.ToArray()) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start", none); } }
		static void Phase(string name) { foreach (var b in scripts.ToArray()) if (b.started && Runs(b)) Call(b, name, none); }
		static void Resume(bool fixedStep)
		{
			foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready(fixedStep)) c.Step();
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Activate(Behaviour b)
		{
			if (b.destroyed || b.go.isAsset || !b.go.activeInHierarchy) return;
			if (pending != null) { if (!pending.Contains(b)) pending.Add(b); return; }
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", none);
				if (b.destroyed || !b.go.activeInHierarchy) return;
			}
			if (b.enabledF && !b.live) { b.live = true; Call(b, "OnEnable", none); }
		}
		internal static void Deactivate(Behaviour b, bool stopCoroutines)
		{
			if (b.live) { b.live = false; Call(b, "OnDisable", none); }
			if (stopCoroutines) StopAll(b);
		}
		internal static void ActiveChanged(GameObject g, bool was) { if (g.activeInHierarchy != was) SetLive(g, !was, true); }
		internal static void SetLive(GameObject g, bool on, bool top)
		{
			if (g.isAsset || (!top && !g.activeSelfF) || (on && !g.activeInHierarchy)) return;
			foreach (var c in g.comps.ToArray()) if (c is Behaviour b) { if (on) Activate(b); else Deactivate(b, true); }
			foreach (var k in g.transform.kids.ToArray()) SetLive(k.go, on, false);
		}
		internal static void StopAll(Component c) { foreach (var co in coroutines) if (ReferenceEquals(co.owner, c)) co.done = true; }

		internal static void Later(Object o, float t) => doomed.Add((o, Time.t + t));
		static void FlushDestroys()
		{
			for (int i; (i = doomed.FindIndex(e => e.t <= Time.t + 1e-7)) >= 0;) { var o = doomed[i].o; doomed.RemoveAt(i); Kill(o); }
		}
		internal static void Kill(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is Transform) { Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead."); return; }
			if (o is Component c)
			{
				if (c is Behaviour b) { Deactivate(b, true); if (b.awoken) Call(b, "OnDestroy", none); scripts.Remove(b); }
				c.destroyed = true;
				StopAll(c);
				c.go.comps.Remove(c);
				return;
			}
			if (o is not GameObject g) { o.destroyed = true; return; }
			var tree = Subtree(g.transform).ToList();
			var bs = tree.SelectMany(t => t.go.comps.OfType<Behaviour>()).ToList();
			foreach (var b in bs) Deactivate(b, true);
			foreach (var b in bs) if (b.awoken && !b.destroyed) Call(b, "OnDestroy", none);
			foreach (var t in tree) { foreach (var x in t.go.comps) { x.destroyed = true; StopAll(x); } t.go.destroyed = true; }
			g.transform.p?.kids.Remove(g.transform);
			scripts.RemoveAll(b => b.destroyed);
			objects.RemoveAll(x => x.destroyed);
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options)
		{
			if (g.destroyed || g.isAsset || !g.activeInHierarchy) return;
			bool hit = false;
			var args = new[] { value };
			foreach (var c in g.GetComponents<MonoBehaviour>()) if (!c.destroyed && Call(c, name, args)) hit = true;
			if (!hit && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		/// <summary>Calls the message method `name` on target (private and inherited too); an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(Component target, string name, object[] args)
		{
			var m = Find(target.GetType(), name, args, out var a);
			if (m == null) return false;
			object r;
			try { r = m.Invoke(target, a); }
			catch (TargetInvocationException e) { Report(e.InnerException); return true; }
			if (r is IEnumerator e2 && target is MonoBehaviour mb) mb.StartCoroutine(e2);
			return true;
		}
		internal static MethodInfo Find(Type type, string name, object[] args, out object[] fitted)
		{
			if (!methods.TryGetValue((type, name), out var ms))
			{
				var l = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					l.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
				methods[(type, name)] = ms = l.ToArray();
			}
			foreach (var m in ms) if ((fitted = Fit(m, args)) != null) return m;
			fitted = null;
			return null;
		}
		static object[] Fit(MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			if (ps.Length == 0) return none;
			if (args.Length > ps.Length) return null;
			var a = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				var pt = ps[i].ParameterType;
				if (i >= args.Length) { if (!ps[i].HasDefaultValue) return null; a[i] = ps[i].DefaultValue; continue; }
				var v = args[i];
				if (v == null ? pt.IsValueType && Nullable.GetUnderlyingType(pt) == null : !pt.IsInstanceOfType(v)) return null;
				a[i] = v;
			}
			return a;
		}

		public static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}
	}
}
