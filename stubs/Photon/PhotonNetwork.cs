// Stand-in for Photon PUN (PhotonNetwork and the in-process server): plain stand-in of the game server in process; the client surface works.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	public struct SentRpc { public int viewID; public string method; public PhotonTargets target; public object[] args; }

	const string RegionPref = "PUNCloudBestRegion";
	public static ServerSettings PhotonServerSettings;
	public static int sendRateOnSerialize = 10;

	// Server side: every room on the stand-in server (remote ones from AddRemoteRoom and the local player's).
	static readonly List<Room> serverRooms = new List<Room>();
	static readonly List<(int due, float sent, Action act)> pending = new List<(int, float, Action)>();
	static int lastViewId, nextRemoteId;
	static float lastSerialize, roundTrip;
	static bool connecting, isOffline;

	/// <summary>Every RPC this client sent, in order (host/test API).</summary>
	public static readonly List<SentRpc> sentRpcs = new List<SentRpc>();

	static PhotonNetwork() { ResetAll(); }

	public static bool connected { get; private set; }
	public static bool insideLobby { get; private set; }
	public static Room room { get; private set; }
	public static bool inRoom { get { return room != null; } }
	public static PhotonPlayer player { get; private set; }
	internal static PhotonPlayer FindPlayer(int id)
	{
		if (id <= 0) return null;
		if (id == player.ID) return player;
		return room == null ? null : room.players.FirstOrDefault(p => p.ID == id);
	}
	public static bool isMasterClient { get { return isOffline || room != null && room.master == player; } }
	/// <summary>
	/// This is the local realtimeSinceStartup here, unlike PUN, where time is the server's clock
	/// shared by all clients in the room.
	/// </summary>
	public static double time { get { return Time.realtimeSinceStartup; } }
	public static int countOfRooms { get { return connected && !isOffline ? serverRooms.Count : 0; } }
	public static int countOfPlayersInRooms { get { return connected && !isOffline ? serverRooms.Sum(r => r.players.Count) : 0; } }
	public static int countOfPlayers { get { return countOfPlayersInRooms + (connected && !isOffline && !inRoom ? 1 : 0); } }
	// The round trip of the last call the in-process server answered, in ms of the game clock.
	public static int GetPing() { return connected && !isOffline ? Mathf.RoundToInt(roundTrip * 1000) : 0; }

	public static bool offlineMode
	{
		get { return isOffline; }
		set
		{
			if (value == isOffline) return;
			if (value && (connected || connecting)) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			isOffline = value;
			connected = value;
			insideLobby = false;
			if (!value) { Cleanup(); room = null; player.ID = -1; }
		}
	}

	// ---- connection ----

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		if (connected || connecting) { Debug.LogWarning("ConnectToBestCloudServer: already connected or connecting."); return false; }
		if (isOffline) { Debug.LogError("ConnectToBestCloudServer: offline mode is on."); return false; }
		CloudRegionCode best;
		// No region is pinged here: the region stored under RegionPref is used, or eu when it is
		// missing or none. PUN instead pings the cloud regions to find the best one.
		if (!Enum.TryParse(PlayerPrefs.GetString(RegionPref), out best) || best == CloudRegionCode.none) best = CloudRegionCode.eu;
		PlayerPrefs.SetString(RegionPref, best.ToString());
		connecting = true;
		Later(() =>
		{
			if (!connecting) return;
			connecting = false; connected = true; insideLobby = true;
			Send("OnConnectedToPhoton");
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	/// <summary>Keeps the region for the next connect (PlayerPrefs "PUNCloudBestRegion"); reconnect by Disconnect + connect.</summary>
	public static void OverrideBestCloudServer(CloudRegionCode region)
	{
		PlayerPrefs.SetString(RegionPref, region.ToString());
	}

	public static void Disconnect()
	{
		if (isOffline) { offlineMode = false; Later(() => Send("OnDisconnectedFromPhoton")); return; }
		if (!connected && !connecting) return;
		LeaveServerRoom();
		Cleanup();
		connected = connecting = insideLobby = false; room = null; player.ID = -1;
		Later(() => Send("OnDisconnectedFromPhoton"));
	}

	// ---- rooms ----

	public static RoomInfo[] GetRoomList()
	{
		if (!connected || isOffline || !insideLobby) return new RoomInfo[0];
		return serverRooms.Where(r => r.visible).Select(r => r.ForLobby()).ToArray();
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, new RoomOptions(), null); }
	/// <summary>
	/// typedLobby is ignored by both overloads here, unlike PUN, which lists the room in that
	/// lobby.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return Enter(roomName, roomOptions, false); }
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return Enter(roomName, roomOptions, true); }

	static bool Enter(string name, RoomOptions options, bool join)
	{
		if (isOffline)
		{
			if (inRoom) { Debug.LogError("Offline mode: already in a room."); return false; }
			MakeRoom(string.IsNullOrEmpty(name) ? "offline room" : name, options);
			return true;
		}
		if (!connected || inRoom || connecting) { Debug.LogError("Can't create or join a room: not connected to the master server or lobby (or already in a room)."); return false; }
		if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
		insideLobby = false;
		Later(() =>
		{
			if (!connected || inRoom) return;
			var r = serverRooms.FirstOrDefault(x => x.name == name);
			if (r == null) { MakeRoom(name, options); return; }
			if (!join) { Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
			if (!r.open || r.maxPlayers > 0 && r.players.Count >= r.maxPlayers) { Fail("OnPhotonJoinRoomFailed", r.open ? 32765 : 32764, r.open ? "Game full" : "Game closed"); return; }
			// The actor number is the highest in the room plus one, so a number freed by a leaver
			// can be given out again. Photon servers do not reuse actor numbers within a room.
			player.ID = r.players.Select(p => p.ID).DefaultIfEmpty(0).Max() + 1;
			r.players.Add(player);
			if (r.master == null) r.master = player;
			room = r;
			Send("OnJoinedRoom");
		});
		return true;
	}

	static void MakeRoom(string name, RoomOptions options)
	{
		room = new Room(name, options) { master = player };
		player.ID = 1;
		room.players.Add(player);
		if (!isOffline) serverRooms.Add(room);
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	static void Fail(string message, int code, string text)
	{
		insideLobby = true;
		Send(message, (object)new object[] { (short)code, text });
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) { Debug.LogWarning("LeaveRoom: not in a room."); return false; }
		LeaveServerRoom();
		Cleanup();
		room = null; player.ID = -1;
		if (isOffline) { Send("OnLeftRoom"); return true; }
		Later(() =>
		{
			Send("OnLeftRoom");
			if (!connected || inRoom) return;
			insideLobby = true;
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	static void LeaveServerRoom()
	{
		if (room == null || isOffline) return;
		room.players.Remove(player);
		if (room.players.Count == 0) serverRooms.Remove(room);
		else if (room.master == player) room.master = room.players.OrderBy(p => p.ID).First();
	}

	// ---- objects ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) { return Instantiate(prefabName, position, rotation, group, null); }
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
		return Spawn(player, prefabName, position, rotation, data);
	}

	static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		var prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) { Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources."); return null; }
		var src = prefab.GetComponentsInChildren<PhotonView>(true);
		if (src.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate: prefab \"" + prefabName + "\" has no PhotonView."); return null; }
		var ids = src.Select(v => owner.ID * 1000 + lastViewId++ % 999 + 1).ToArray();
		// The prefab's views carry the new owner and IDs while it is copied, so Awake of the copy already sees them.
		for (int i = 0; i < src.Length; i++) { src[i].id = ids[i]; src[i].ownerActor = owner.ID; }
		GameObject go;
		try { go = (GameObject)Object.Instantiate(prefab, position, rotation); }
		finally { foreach (var v in src) v.id = v.ownerActor = 0; }
		var made = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < made.Length && i < ids.Length; i++)
		{
			made[i].ownerActor = owner.ID; made[i].instantiationData = data; made[i].netRoot = go;
			made[i].viewID = ids[i];
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, time, made[0]), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(PhotonView targetView) { if (targetView) Destroy(targetView.gameObject); }
	public static void Destroy(GameObject targetGo)
	{
		if (!targetGo) return;
		var v = targetGo.GetComponent<PhotonView>();
		if (v == null) { Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " has no PhotonView."); return; }
		if (inRoom && !v.isMine && !isMasterClient) { Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " is not yours to destroy."); return; }
		Object.Destroy(targetGo);
	}

	// Destroys what was network-instantiated (PUN does this when leaving a room).
	static void Cleanup(PhotonPlayer owner = null)
	{
		foreach (var v in PhotonView.views.Values.ToList())
			if (v && v.netRoot && (owner == null || v.ownerActor == owner.ID)) Object.Destroy(v.netRoot);
	}

	// ---- messages and the loop ----

	internal static void Send(string message, params object[] args) { PlayerLoop.Broadcast(message, args); }
	// Runs on the next frame's NetworkTick (the server's answer).
	internal static void Later(Action act) { pending.Add((Time.frameCount, Time.realtimeSinceStartup, act)); }

	internal static void Tick()
	{
		var due = pending.Where(p => p.due < Time.frameCount).ToList();
		pending.RemoveAll(p => p.due < Time.frameCount);
		foreach (var p in due)
			try { roundTrip = Time.realtimeSinceStartup - p.sent; p.act(); } catch (Exception e) { PlayerLoop.Report(e); }
		if (!inRoom || isOffline || Time.realtimeSinceStartup - lastSerialize < 1f / sendRateOnSerialize) return;
		lastSerialize = Time.realtimeSinceStartup;
		// OnPhotonSerializeView is called for writing, but the written values go nowhere, unlike
		// PUN, which sends them to the other clients in the room.
		foreach (var v in PhotonView.views.Values.ToList())
			if (v && v.gameObject.activeInHierarchy && v.isMine) v.Serialize(true, null, player);
	}

	internal static void ResetAll()
	{
		serverRooms.Clear(); pending.Clear(); sentRpcs.Clear();
		PhotonView.views.Clear(); PhotonView.lastSceneId = 0;
		lastViewId = 0; nextRemoteId = 0; lastSerialize = -1f; roundTrip = 0;
		connected = connecting = insideLobby = isOffline = false;
		room = null;
		player = new PhotonPlayer(true, -1, "");
		PhotonServerSettings = ScriptableObject.CreateInstance<ServerSettings>();
	}

	// ---- host / test API: what other players on the stand-in server do ----

	/// <summary>A remote player joins the current room; sends OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		if (room == null) throw new InvalidOperationException("AddRemotePlayer: the local player is not in a room.");
		var p = new PhotonPlayer(false, room.players.Max(x => x.ID) + 1, name);
		room.players.Add(p);
		Send("OnPhotonPlayerConnected", p);
		return p;
	}

	/// <summary>A remote player leaves the current room: its objects go, the master may switch; sends OnPhotonPlayerDisconnected.</summary>
	public static void RemoveRemotePlayer(PhotonPlayer p)
	{
		if (room == null || p == null || p.isLocal || !room.players.Remove(p)) return;
		Cleanup(p);
		Send("OnPhotonPlayerDisconnected", p);
		if (room.master == p) { room.master = room.players.OrderBy(x => x.ID).First(); Send("OnMasterClientSwitched", room.master); }
	}

	/// <summary>A room of other players on the server, listed in the lobby with lobbyProps (all visible there).</summary>
	public static Room AddRemoteRoom(string name, Hashtable lobbyProps, int players, int maxPlayers)
	{
		var r = new Room(name, new RoomOptions { maxPlayers = maxPlayers, customRoomProperties = lobbyProps,
			customRoomPropertiesForLobby = lobbyProps == null ? null : lobbyProps.Keys.Select(k => k.ToString()).ToArray() });
		for (int i = 1; i <= players; i++) r.players.Add(new PhotonPlayer(false, i, "Player" + (++nextRemoteId)));
		r.master = r.players.FirstOrDefault();
		serverRooms.Add(r);
		if (insideLobby) Later(() => { if (insideLobby) Send("OnReceivedRoomListUpdate"); });
		return r;
	}

	/// <summary>An object a remote player instantiated (its views are owned by that player).</summary>
	public static GameObject InstantiateAs(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
	{
		return Spawn(owner, prefabName, position, rotation, data);
	}

	/// <summary>An RPC arriving from another player on this view.</summary>
	public static void ReceiveRpc(PhotonPlayer sender, PhotonView view, string methodName, params object[] args)
	{
		view.Execute(sender, methodName, args);
	}

	/// <summary>An OnPhotonSerializeView update arriving for a view this client does not own.</summary>
	public static void ReceiveSerialize(PhotonView view, params object[] values)
	{
		view.Serialize(false, values, view.owner);
	}
}

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		static partial void NetworkTick() { PhotonNetwork.Tick(); }
		static partial void NetworkReset() { PhotonNetwork.ResetAll(); }
	}
}
