// Stand-in for UnityEngine coroutines and yield instructions (Coroutine, WaitFor*, AsyncOperation, WWW): plain stand-in; WWW reads file:// URLs only, no network, and decodes its texture with StbImageSharp.
using System;
using System.Collections;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Begin registers a routine with PlayerLoop and advances it once straight away; after that,
	/// Ready checks what it last yielded (a time, a coroutine, an operation, or else the next
	/// frame) before Step resumes it.
	/// </summary>
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		double until;
		int frame;

		internal static Coroutine Begin(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.destroyed || mb.go.isAsset || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, routine = routine, name = name };
			PlayerLoop.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal bool Ready(bool fixedStep)
		{
			if (wait is WaitForFixedUpdate || fixedStep) return fixedStep && wait is WaitForFixedUpdate;
			switch (wait)
			{
				case WaitForSeconds _: return Time.t >= until;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				default: return Time.frameCount > frame;
			}
		}

		internal void Step()
		{
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
				wait = routine.Current;
			}
			catch (Exception e) { done = true; PlayerLoop.Report(e); return; }
			frame = Time.frameCount;
			if (wait is WaitForSeconds s) until = Time.t + s.seconds;
			else if (wait is IEnumerator e) wait = Begin(owner, e, null);
		}
	}

	public sealed class WWW
	{
		public string url { get; }
		public string error { get; }
		public byte[] bytes { get; } = new byte[0];
		/// <summary>
		/// Always true here, unlike Unity's WWW, which completes over later frames.
		/// </summary>
		public bool isDone => true;
		// What was read, decoded by StbImageSharp; bytes that are no image give Unity's 8x8 stand-in texture.
		public Texture2D texture { get { try { return Texture2D.Decode(bytes); } catch (Exception) { return new Texture2D(8, 8); } } }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url != null && url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else error = "Could not resolve host: no network in this stand-in";
			}
			catch (Exception e) { error = e.Message; }
		}
	}
}
