// Stand-in for LeanTween 2.x: working replacement, tweens advance in the player loop with ease, delay, ping-pong and unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only these eight ease types exist here, while LeanTween defines many more.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeOutQuart, easeOutQuint, easeOutSine, easeInOutSine, easeOutExpo, easeOutBack }

public class LTDescr
{
	internal GameObject go;
	internal bool hasGo, done;
	internal float time, delay, passed;
	internal LeanTweenType ease;
	internal bool pingPong;
	internal Func<Action<float>> begin;
	internal Action<float> update;
	internal Action onComplete;
	public bool useEstimatedTime;

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setLoopPingPong() { pingPong = true; return this; }
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LTDescr Add(GameObject go, float time, Func<Action<float>> begin)
	{
		var d = new LTDescr { go = go, hasGo = !ReferenceEquals(go, null), time = time, begin = begin };
		tweens.Add(d);
		return d;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
		Add(gameObject, time, () => e => callOnUpdate(from + (to - from) * e));

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
		Add(gameObject, time, () => { var t = gameObject.transform; var f = t.localPosition; return e => t.localPosition = f + (to - f) * e; });
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => Axis(gameObject, to, time, 0, false);
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Axis(gameObject, to, time, 1, false);
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
		Add(gameObject, time, () => { var t = gameObject.transform; var f = t.localScale; return e => t.localScale = f + (to - f) * e; });
	public static LTDescr scaleY(GameObject gameObject, float to, float time) => Axis(gameObject, to, time, 1, true);

	static LTDescr Axis(GameObject go, float to, float time, int axis, bool isScale) => Add(go, time, () =>
	{
		var t = go.transform;
		var v0 = isScale ? t.localScale : t.localPosition;
		float f = axis == 0 ? v0.x : v0.y;
		return e =>
		{
			var v = isScale ? t.localScale : t.localPosition;
			if (axis == 0) v.x = f + (to - f) * e; else v.y = f + (to - f) * e;
			if (isScale) t.localScale = v; else t.localPosition = v;
		};
	});

	public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		var d = Add(gameObject, delayTime, () => e => { });
		d.onComplete = callback;
		return d;
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (var d in tweens) if (ReferenceEquals(d.go, gameObject)) d.done = true;
		tweens.RemoveAll(d => d.done);
	}

	internal static void Reset() => tweens.Clear();

	internal static void Tick()
	{
		foreach (var d in tweens.ToArray())
		{
			if (d.done) continue;
			if (d.hasGo && !d.go) { d.done = true; continue; }
			float dt = d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d.delay > 0) { d.delay -= dt; if (d.delay > 0) continue; dt = -d.delay; d.delay = 0; }
			try
			{
				if (d.update == null) d.update = d.begin();
				d.passed += dt;
				float r = d.time > 0 ? d.passed / d.time : 1;
				if (d.pingPong) { r %= 2; if (r > 1) r = 2 - r; }
				else if (r >= 1) { r = 1; d.done = true; }
				d.update(Ease(d.ease, r));
				if (d.done) d.onComplete?.Invoke();
			}
			catch (Exception ex) { d.done = true; PlayerLoop.Report(ex); }
		}
		tweens.RemoveAll(d => d.done);
	}

	static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
			case LeanTweenType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
			case LeanTweenType.easeOutQuint: return 1 - (float)Math.Pow(1 - t, 5);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2;
			case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
			case LeanTweenType.easeOutBack: { const float c = 1.70158f; float u = t - 1; return 1 + (c + 1) * u * u * u + c * u * u; }
			default: return t;
		}
	}
}

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		static partial void TweenTick() => LeanTween.Tick();
		static partial void TweenReset() => LeanTween.Reset();
	}
}
