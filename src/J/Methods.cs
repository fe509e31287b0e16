using System;
using UnityEngine;

namespace J
{
	public static class Methods
	{
		static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Wall-clock seconds (UTC, Unix epoch); the unit of Stage.s.lastPlayTime, Stage.trialInterval
		/// and User.s.nextApArchiveTime.
		/// </summary>
		public static double now { get { return (DateTime.UtcNow - epoch).TotalSeconds; } }

		/// <summary>
		/// "mm : ss", e.g. 75.5 gives "01 : 15"; negative values show "00 : 00".
		/// </summary>
		public static string GetMinuteAndSecond(float seconds)
		{
			int total = Math.Max(0, (int)seconds);
			return (total / 60).ToString("00") + " : " + (total % 60).ToString("00");
		}

		public static float RoundToNearestMultiple(float value, float multiple)
		{
			return (float)Math.Round(value / multiple) * multiple;
		}

		/// <summary>
		/// Wraps text in an NGUI colour tag by team name ("blue", "red"); other names stay white.
		/// </summary>
		public static string GetColorString(string teamName, string text)
		{
			switch (teamName)
			{
				case "blue": return "[3399ff]" + text + "[-]";
				case "red": return "[ff4444]" + text + "[-]";
				default: return "[ffffff]" + text + "[-]";
			}
		}

		public static string GetColorString(Color color, string text)
		{
			return "[" + Hex(color.r) + Hex(color.g) + Hex(color.b) + "]" + text + "[-]";
		}

		static string Hex(float c)
		{
			return ((int)(Mathf.Clamp01(c) * 255)).ToString("x2");
		}

		/// <summary>
		/// A coloured "&lt;Lv.lv&gt; name", as the kill messages show names.
		/// </summary>
		public static string GetColorName(string colorName, int lv, string name)
		{
			return GetColorString(colorName, "<Lv." + lv + "> " + name);
		}

		public static void ChangeLayersRecursively(Transform root, int layer)
		{
			foreach (var t in root.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = layer;
			}
		}
	}
}
