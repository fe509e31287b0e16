// Stand-in for UnityEngine.Object and ScriptableObject (engine core): plain stand-in; fake-null once destroyed, Instantiate deep-copies object trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object equals null and converts to false through the overloaded operators.
	/// Instantiate of a GameObject or component first builds copies of the whole tree, mapping each
	/// original to its copy. It then copies the fields that are neither readonly nor NonSerialized
	/// through Copy, so references into the tree point at the clones.
	/// </summary>
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal bool destroyed;
		internal string nm = "";

		public string name
		{
			get => this is Component c && c.go is not null ? c.go.nm : nm;
			set { if (this is Component c && c.go is not null) c.go.nm = value; else nm = value; }
		}
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) { bool x = Alive(a), y = Alive(b); return x && y ? ReferenceEquals(a, b) : x == y; }
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj, float t = 0f) { if (obj is not null) PlayerLoop.Later(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an asset
		/// unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => PlayerLoop.Kill(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g is null) return;
			if (g.transform.p is not null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + g.nm);
			g.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => PlayerLoop.Live(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.Live(typeof(T)).Cast<T>().ToArray();

		public static Object Instantiate(Object original) => Clone(original, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, default);

		static Object Clone(Object orig, Vector3? pos, Quaternion rot)
		{
			if (!Alive(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = orig as GameObject ?? (orig as Component)?.go;
			if (src is null)
			{
				// A plain Object such as a ScriptableObject is copied shallowly, so its lists and
				// arrays stay shared, unlike Unity, which copies its serialised fields.
				var o = (Object)orig.MemberwiseClone();
				o.id = ++nextId; o.nm = orig.nm + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = Shell(src, null, map);
			foreach (var kv in map.ToArray())
				if (kv.Key is Component c && c is not Transform)
				{
					CopyFields(c, kv.Value, c.GetType(), map);
					if (c is Behaviour b) ((Behaviour)kv.Value).enabledF = b.enabledF;
				}
			var t = root.transform;
			t.lp = pos ?? src.transform.position;
			t.lr = pos.HasValue ? rot : src.transform.rotation;
			root.nm = src.nm + "(Clone)";
			foreach (var g in map.Values.OfType<GameObject>()) g.isAsset = false;
			PlayerLoop.SetLive(root, true, true);
			return (Object)map[orig];
		}

		static GameObject Shell(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(s.nm) { tagF = s.tagF, layer = s.layer, activeSelfF = s.activeSelfF, isAsset = true };
			map[s] = g; map[s.transform] = g.transform;
			var t = g.transform;
			t.lp = s.transform.lp; t.lr = s.transform.lr; t.ls = s.transform.ls;
			if (parent is not null) { t.p = parent; parent.kids.Add(t); }
			foreach (var c in s.comps.ToArray()) if (c is not Transform && !c.destroyed) map[c] = g.Attach(c.GetType());
			foreach (var k in s.transform.kids.ToArray()) Shell(k.go, t, map);
			return g;
		}

		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static bool Core(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

		static void CopyFields(object s, object d, Type t, Dictionary<object, object> map)
		{
			for (; t != null && !Core(t); t = t.BaseType)
			{
				if (!fieldCache.TryGetValue(t, out var fs))
					fieldCache[t] = fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsInitOnly && !f.IsNotSerialized).ToArray();
				foreach (var f in fs) { var v = Copy(f.GetValue(s), map); if (v != Skip) f.SetValue(d, v); }
			}
		}

		// Unity's serialisation rules, roughly: values copied, Objects inside the tree remapped, lists/arrays/[Serializable] classes deep-copied, other references left to the clone's own initialisers.
		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out var m)) return m;
			if (v is Object) return v;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (var x in d.GetInvocationList())
					r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(t, nt, x.Method) : x);
				return r;
			}
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = r;
				for (int i = 0; i < a.Length; i++) { var x = a.GetValue(i); var y = Copy(x, map); r.SetValue(y == Skip ? x : y, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				map[v] = r;
				foreach (var x in (IList)v) { var y = Copy(x, map); r.Add(y == Skip ? x : y); }
				return r;
			}
			if (t.IsSerializable && t.Namespace?.StartsWith("System") != true)
			{
				var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				var r = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = r;
				CopyFields(v, r, t, map);
				return r;
			}
			return Skip;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
