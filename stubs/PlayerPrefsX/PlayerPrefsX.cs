// Stand-in for PlayerPrefsX (array helpers over PlayerPrefs): working replacement, each array is one JSON string in PlayerPrefs.
using System;
using Newtonsoft.Json;
using UnityEngine;

public class PlayerPrefsX
{
	public static bool SetStringArray(string key, string[] stringArray) => Set(key, stringArray);
	public static bool SetBoolArray(string key, bool[] boolArray) => Set(key, boolArray);
	public static bool SetIntArray(string key, int[] intArray) => Set(key, intArray);
	public static string[] GetStringArray(string key) => Get<string>(key);
	public static bool[] GetBoolArray(string key) => Get<bool>(key);
	public static int[] GetIntArray(string key) => Get<int>(key);

	static bool Set<T>(string key, T[] values)
	{
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(values ?? new T[0]));
		// Returns true or throws here. PlayerPrefsX returns false when the PlayerPrefs write
		// fails.
		return true;
	}

	static T[] Get<T>(string key)
	{
		try { return JsonConvert.DeserializeObject<T[]>(PlayerPrefs.GetString(key)) ?? new T[0]; }
		catch (JsonException) { return new T[0]; }
	}
}
