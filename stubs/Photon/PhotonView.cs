// Stand-in for Photon PUN (views, RPC): plain stand-in of the game server in process; the client surface works.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	internal static int lastSceneId;
	static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

	[SerializeField] internal int id, ownerActor;
	internal GameObject netRoot;
	public object[] instantiationData;

	public int viewID
	{
		get { return id; }
		set { Unregister(); id = value; Register(); }
	}
	public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerActor); } }
	public bool isMine { get { return ownerActor == 0 ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player; } }

	public static PhotonView Find(int viewID)
	{
		PhotonView v;
		return views.TryGetValue(viewID, out v) && v ? v : null;
	}

	void Awake() { Register(); }
	void OnDestroy() { Unregister(); }

	internal void Register()
	{
		PhotonView other;
		if (id == 0 || views.TryGetValue(id, out other) && other != this && other) id = ++lastSceneId;
		views[id] = this;
	}

	void Unregister()
	{
		PhotonView v;
		if (views.TryGetValue(id, out v) && ReferenceEquals(v, this)) views.Remove(id);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPC \"" + methodName + "\" dropped: not in a room."); return; }
		// No RPC leaves this client: it is only logged in sentRpcs, and buffered targets are not
		// replayed to players added later. PUN delivers them to other clients and to later
		// joiners.
		PhotonNetwork.sentRpcs.Add(new PhotonNetwork.SentRpc { viewID = id, method = methodName, target = target, args = parameters });
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| target == PhotonTargets.AllBufferedViaServer || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient;
		if (!local) return;
		if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
			PhotonNetwork.Later(() => { if (this) Execute(PhotonNetwork.player, methodName, parameters); });
		else Execute(PhotonNetwork.player, methodName, parameters);
	}

	// Runs the [RPC] method of that name on every script of this view's object, as the message from `sender`.
	internal void Execute(PhotonPlayer sender, string methodName, object[] args)
	{
		args = args ?? new object[0];
		bool found = false;
		foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (!c) continue;
			var m = Lookup(c.GetType(), methodName);
			if (m == null) continue;
			var ps = m.GetParameters();
			object[] call = args;
			if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
				call = args.Concat(new object[] { new PhotonMessageInfo(sender, PhotonNetwork.time, this) }).ToArray();
			else if (ps.Length != args.Length) { Debug.LogError("PhotonView " + id + ": RPC \"" + methodName + "\" on " + c.GetType().Name + " takes " + ps.Length + " arguments, got " + args.Length + "."); continue; }
			found = true;
			try { m.Invoke(c, call); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
		if (!found) Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with the [RPC](C#) or @RPC(JS) property! Args: " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
	}

	static MethodInfo Lookup(Type t, string name)
	{
		MethodInfo m;
		if (methods.TryGetValue((t, name), out m)) return m;
		for (var b = t; b != null && m == null; b = b.BaseType)
			m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(x => x.Name == name && x.IsDefined(typeof(RPC), true));
		return methods[(t, name)] = m;
	}

	// Calls OnPhotonSerializeView on every script of the object.
	internal void Serialize(bool write, object[] incoming, PhotonPlayer sender)
	{
		if (!this) return;
		var stream = new PhotonStream(write, incoming);
		var info = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
		// Every script with an OnPhotonSerializeView method is called here, unlike PUN, which
		// calls only the components the view observes.
		foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (!c || c is PhotonView) continue;
			var m = SerializeMethod(c.GetType());
			if (m == null) continue;
			try { m.Invoke(c, new object[] { stream, info }); }
			catch (TargetInvocationException e) { PlayerLoop.Report(e.InnerException); }
		}
	}

	static readonly Dictionary<Type, MethodInfo> serializers = new Dictionary<Type, MethodInfo>();
	static MethodInfo SerializeMethod(Type t)
	{
		MethodInfo m;
		if (serializers.TryGetValue(t, out m)) return m;
		for (var b = t; b != null && m == null; b = b.BaseType)
			m = b.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
				null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
		return serializers[t] = m;
	}

	public override string ToString() { return "View (" + id + ") on " + (this ? gameObject.name : "destroyed") + (isMine ? " (mine)" : ""); }
}

public static class GameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
	public static bool GetActive(this GameObject target) { return target.activeInHierarchy; }
}
