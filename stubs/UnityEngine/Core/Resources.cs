// Stand-in for UnityEngine.Resources (engine core): working replacement; host-registered prefabs/assets plus ScriptableObject data read from <app dir>/Resources/<path>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Load first looks in the registered map, where paths are case-insensitive and a prefab also
	/// answers for a component type through GetComponent. It then falls back to reading a
	/// ScriptableObject from JSON, cached per file and type so that repeated loads give the same
	/// instance. LoadAll merges both sources, each sorted by path.
	/// </summary>
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace, DateParseHandling = DateParseHandling.None };
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Marks root as an asset (see PlayerLoop.Asset) and makes Resources.Load(path) return it.</summary>
		public static void RegisterPrefab(string path, GameObject root) { PlayerLoop.Asset(root); registered[path] = root; }
		internal static void Reset() { foreach (var o in loaded.Values) o.destroyed = true; registered.Clear(); loaded.Clear(); }

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance) =>
			registered.TryGetValue(path, out var o) && Fit(o, systemTypeInstance) is Object r ? r : FromJson(path, systemTypeInstance);

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var pre = path.Trim('/');
			var res = registered.Where(kv => pre == "" || kv.Key.StartsWith(pre + "/", StringComparison.OrdinalIgnoreCase))
				.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => Fit(kv.Value, systemTypeInstance)).Where(o => o is not null).ToList();
			var dir = Path.Combine(Root, pre);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					if (FromJson(rel.Substring(0, rel.Length - 5), systemTypeInstance) is Object o) res.Add(o);
				}
			return res.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

		static Object Fit(Object o, Type t) => t.IsInstanceOfType(o) ? o : o is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;

		static Object FromJson(string path, Type t)
		{
			var file = Path.Combine(Root, path + ".json");
			if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract || !File.Exists(file)) return null;
			var key = file + "|" + t.FullName;
			if (loaded.TryGetValue(key, out var o)) return o;
			var so = ScriptableObject.CreateInstance(t);
			so.name = Path.GetFileNameWithoutExtension(file);
			try { JsonConvert.PopulateObject(File.ReadAllText(file), so, settings); }
			catch (Exception e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); return null; }
			return loaded[key] = so;
		}
	}
}
