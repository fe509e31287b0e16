// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (engine core): plain stand-in; scripts get their messages and coroutines from PlayerLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		/// <summary>
		/// A component with no GameObject gives a null transform in this stub; in Unity every
		/// component is attached to a GameObject and so always has a Transform.
		/// </summary>
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabledF = true, awoken, live, started;
		public bool enabled
		{
			get => enabledF;
			set
			{
				if (value == enabledF) return;
				enabledF = value;
				if (value) PlayerLoop.Activate(this); else PlayerLoop.Deactivate(this, false);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Begin(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => ByName(methodName, new object[0]);
		public Coroutine StartCoroutine(string methodName, object value) => ByName(methodName, new[] { value });
		Coroutine ByName(string name, object[] args)
		{
			var m = PlayerLoop.Find(GetType(), name, args, out var a);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + name + "' couldn't be started on " + GetType().Name + " (no matching IEnumerator method)."); return null; }
			IEnumerator routine;
			try { routine = (IEnumerator)m.Invoke(this, a); }
			catch (System.Reflection.TargetInvocationException e) { PlayerLoop.Report(e.InnerException); return null; }
			return Coroutine.Begin(this, routine, name);
		}
		public void StopCoroutine(string methodName) { foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true; }
		public void StopAllCoroutines() => PlayerLoop.StopAll(this);
	}
}
