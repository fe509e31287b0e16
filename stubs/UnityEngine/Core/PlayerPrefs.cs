// Stand-in for UnityEngine.PlayerPrefs (engine core): working replacement; one JSON file (env UNITY_PLAYERPREFS, default playerprefs.json), written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Values sit in one dictionary that is loaded lazily from the JSON file and saved whole after
	/// every Set. Ints are stored as long and floats as double, because those are the types JSON
	/// reading gives back.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
		static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string p && p != "" ? p : "playerprefs.json";
		static Dictionary<string, object> D => data ??= Load();
		internal static void Reload() => data = null;

		static Dictionary<string, object> Load()
		{
			try { if (File.Exists(FilePath)) return JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), settings) ?? new Dictionary<string, object>(); }
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
			return new Dictionary<string, object>();
		}
		static void Put(string key, object value) { D[key] = value; Save(); }
		public static void Save()
		{
			var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(D, Formatting.Indented));
		}

		public static void SetInt(string key, int value) => Put(key, (long)value);
		public static void SetFloat(string key, float value) => Put(key, (double)value);
		public static void SetString(string key, string value) => Put(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => D.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => D.ContainsKey(key);
	}
}
