// Replacement for NGUI (events): working replacement, EventDelegate wiring by reflection, UIEventListener, UICamera delivery entry points (Click/Press/Submit), NGUIText.StripSymbols.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;
	[NonSerialized] bool mCached;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCached = false; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mCached = false; } }
	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }
	public bool isEnabled { get { return mCallback != null || (mTarget != null && mTarget.enabled); } }

	void Cache()
	{
		if (mCached) return;
		mCached = true; mMethod = null;
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		for (var t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (var m in t.GetMethods(Flags))
				if (m.Name == mMethodName) { mMethod = m; break; }
		if (mMethod == null) Debug.LogWarning("EventDelegate: no method " + mMethodName + " on " + mTarget.GetType().Name);
	}

	public bool Execute()
	{
		if (mCallback != null) { try { mCallback(); } catch (Exception e) { PlayerLoop.Report(e); } return true; }
		Cache();
		if (mMethod == null) return false;
		var ps = mMethod.GetParameters();
		var args = new object[ps.Length];
		// Each parameter gets its type's default value, such as 0, false or null, unlike NGUI,
		// which passes the parameter values set on the delegate.
		for (int i = 0; i < ps.Length; i++) args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
		try { mMethod.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { PlayerLoop.Report(e.InnerException); }
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			var d = list[i];
			if (d != null && d.isValid && d.isEnabled) d.Execute();
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	/// <summary>
	/// Only onClick and onPress exist here, while NGUI's UIEventListener also has onHover,
	/// onSelect, onDrag and other delegates.
	/// </summary>
	[NonSerialized] public VoidDelegate onClick;
	[NonSerialized] public BoolDelegate onPress;

	public static UIEventListener Get(GameObject go)
	{
		var l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}
}

public class UICamera : MonoBehaviour
{
	internal static GameObject sPressed, sDelivering;

	/// <summary>
	/// In this stub isOverUI is true only while an object is held pressed or an event is being
	/// delivered, whereas NGUI answers from what the pointer is over.
	/// </summary>
	public static bool isOverUI { get { return sPressed != null || sDelivering != null; } }

	// Host entry points: what NGUI does when the player clicks, presses/releases or submits on a UI object.
	public static void Click(GameObject go)
	{
		if (!Reachable(go)) return;
		Deliver(go, () =>
		{
			var l = go.GetComponent<UIEventListener>();
			if (l != null && l.onClick != null) Safe(() => l.onClick(go));
			foreach (var b in go.GetComponents<UIButton>())
				if (b.isEnabled) EventDelegate.Execute(b.onClick);
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		});
	}

	public static void Press(GameObject go, bool pressed)
	{
		if (pressed && !Reachable(go)) return;
		if (pressed) sPressed = go; else if (sPressed == go) sPressed = null;
		if (go == null || !go.activeInHierarchy) return;
		Deliver(go, () =>
		{
			var l = go.GetComponent<UIEventListener>();
			if (l != null && l.onPress != null) Safe(() => l.onPress(go, pressed));
			go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		});
	}

	public static void Submit(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		Deliver(go, () =>
		{
			foreach (var i in go.GetComponents<UIInput>())
				if (i.enabled) i.Fire(i.onSubmit);
			go.SendMessage("OnSubmit", null, SendMessageOptions.DontRequireReceiver);
		});
	}

	static bool Reachable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		var b = go.GetComponent<UIButton>();
		return b == null || b.isEnabled;
	}

	static void Deliver(GameObject go, Action a)
	{
		var prev = sDelivering; sDelivering = go;
		try { a(); } finally { sDelivering = prev; }
	}

	static void Safe(Action a) { try { a(); } catch (Exception e) { PlayerLoop.Report(e); } }
}

public static class NGUIText
{
	static readonly string[] Tags = { "-", "b", "/b", "i", "/i", "u", "/u", "s", "/s", "sub", "/sub", "sup", "/sup", "c", "/c", "/url" };

	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length;)
		{
			int n = text[i] == '[' ? SymbolLength(text, i) : 0;
			if (n > 0) i += n; else sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	static int SymbolLength(string text, int start)
	{
		int end = text.IndexOf(']', start + 1);
		if (end < 0) return 0;
		string s = text.Substring(start + 1, end - start - 1);
		bool ok = Array.IndexOf(Tags, s) >= 0 || s.StartsWith("url=", StringComparison.Ordinal)
			|| ((s.Length == 6 || s.Length == 8) && IsHex(s));
		return ok ? end - start + 1 : 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s) if (!Uri.IsHexDigit(c)) return false;
		return true;
	}
}

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		static partial void UiReset()
		{
			UICamera.sPressed = UICamera.sDelivering = null;
			UIInput.current = null;
			UIProgressBar.current = null;
		}
	}
}
