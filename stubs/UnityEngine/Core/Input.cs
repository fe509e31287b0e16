// Stand-in for UnityEngine.Input, Touch, KeyCode (engine core): plain stand-in; the host sets keys, axes, mouse and touches for the coming frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Host calls such as PressKey, SetMouseButton and SetAxis fill the sets and arrays that the
	/// getters read. EndFrame runs at the end of every PlayerLoop frame: it clears the down flags
	/// and turns each pressed key into an up on the next frame.
	/// </summary>
	public sealed class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), release = new HashSet<KeyCode>();
		static readonly bool[] mHeld = new bool[7], mDown = new bool[7], mUp = new bool[7];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] ts = new Touch[0];

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => mDown[button];
		public static bool GetMouseButtonUp(int button) => mUp[button];
		public static int touchCount => ts.Length;
		public static Touch[] touches => (Touch[])ts.Clone();

		/// <summary>Key goes down for the coming frame, is held, and goes up the frame after.</summary>
		public static void PressKey(KeyCode k) { down.Add(k); release.Add(k); }
		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void SetMousePosition(Vector3 p) => mousePosition = p;
		public static void SetMouseButton(int button, bool isHeld) { if (mHeld[button] != isHeld) { mHeld[button] = isHeld; (isHeld ? mDown : mUp)[button] = true; } }
		public static void SetTouches(params Touch[] touches) => ts = touches ?? new Touch[0];

		internal static void EndFrame()
		{
			down.Clear(); up.Clear();
			foreach (var k in release) up.Add(k);
			release.Clear();
			Array.Clear(mDown, 0, 7); Array.Clear(mUp, 0, 7);
		}
		internal static void Reset()
		{
			EndFrame(); up.Clear(); axes.Clear(); Array.Clear(mHeld, 0, 7);
			ts = new Touch[0]; mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote, Hash, Dollar, Ampersand = 38, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
		LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		Menu = 319
	}
}
