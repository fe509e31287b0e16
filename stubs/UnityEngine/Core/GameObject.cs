// Stand-in for UnityEngine.GameObject (engine core): plain stand-in; components, tags, layers, active state, Find and messages as the engine does them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial class GameObject : Object
	{
		/// <summary>
		/// Each GameObject registers with PlayerLoop when it is built and starts with its Transform
		/// in comps. AddComponent creates a component uninitialised, runs its parameterless
		/// constructor and hands Behaviours to PlayerLoop. Lookups walk comps and the transform
		/// tree.
		/// </summary>
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfF = true, isAsset, keep;
		internal string tagF = "Untagged";

		public GameObject(string name)
		{
			nm = name ?? "";
			transform = new Transform { go = this };
			comps.Add(transform);
			PlayerLoop.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted and null becomes Untagged, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public string tag { get => tagF; set => tagF = value ?? "Untagged"; }
		public bool CompareTag(string tag) => tagF == tag;
		public bool activeSelf => activeSelfF;
		public bool activeInHierarchy => activeSelfF && (transform.p is null || transform.p.go.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (value == activeSelfF) return;
			bool was = activeInHierarchy;
			activeSelfF = value;
			PlayerLoop.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type.IsAbstract) { Debug.LogError("AddComponent: cannot add abstract " + type.Name); return null; }
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			var c = Attach(type);
			if (c is Behaviour b) PlayerLoop.Activate(b);
			return c;
		}
		internal Component Attach(Type type)
		{
			var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.go = this;
			comps.Add(c);
			type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
			if (c is Behaviour b) PlayerLoop.scripts.Add(b);
			return c;
		}

		public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public Component GetComponentInChildren(Type type) => Tree(false).FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().ToArray();
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t is not null; t = t.p)
				if (t.go.activeInHierarchy) { var c = t.go.GetComponent(type); if (c is not null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		IEnumerable<Component> Tree(bool inactive)
		{
			if (!inactive && !activeInHierarchy) yield break;
			foreach (var c in comps.ToArray()) yield return c;
			foreach (var k in transform.kids.ToArray()) foreach (var c in k.go.Tree(inactive)) yield return c;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => PlayerLoop.Send(this, methodName, value, options);

		static IEnumerable<GameObject> Scene() => PlayerLoop.objects.ToArray().Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy);
		public static GameObject Find(string name)
		{
			var segs = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			bool rooted = name.StartsWith("/");
			if (segs.Length == 0) return null;
			foreach (var g in Scene())
			{
				var t = g.transform;
				int i = segs.Length - 1;
				for (; i >= 0 && t is not null && t.go.nm == segs[i]; i--) t = t.p;
				if (i < 0 && (!rooted || t is null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => Scene().FirstOrDefault(g => g.tagF == tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene().Where(g => g.tagF == tag).ToArray();
	}
}
