// Stand-in for Photon PUN (data types): plain stand-in of the game server in process; the client surface works.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public new object this[object key]
		{
			get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
		internal void Merge(Hashtable props)
		{
			if (props == null) return;
			foreach (var kv in props)
				if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value;
		}
	}
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, none }

public class ServerSettings : ScriptableObject
{
	public string AppID = "";
}

public class TypedLobby { }

public class RoomOptions
{
	public bool isVisible = true, isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	public int ID { get; internal set; }
	public string name { get; set; }
	public Hashtable customProperties { get; private set; }

	internal PhotonPlayer(bool local, int id, string name) { isLocal = local; ID = id; this.name = name ?? ""; customProperties = new Hashtable(); }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		customProperties.Merge(propertiesToSet);
		if (PhotonNetwork.inRoom) PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, propertiesToSet });
	}

	public override string ToString() { return string.IsNullOrEmpty(name) ? "#" + ID.ToString("00") : name; }
}

public class RoomInfo
{
	public string name { get; internal set; }
	public int maxPlayers { get; internal set; }
	public bool open { get; internal set; }
	public bool visible { get; internal set; }
	public Hashtable customProperties { get; internal set; }
	internal int count;
	public virtual int playerCount { get { return count; } }
	public override string ToString() { return "Room '" + name + "' " + playerCount + "/" + maxPlayers; }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal string[] lobbyKeys = new string[0];
	internal PhotonPlayer master;

	internal Room(string name, RoomOptions o)
	{
		o = o ?? new RoomOptions();
		this.name = name; maxPlayers = o.maxPlayers; open = o.isOpen; visible = o.isVisible;
		customProperties = new Hashtable();
		customProperties.Merge(o.customRoomProperties);
		lobbyKeys = o.customRoomPropertiesForLobby ?? new string[0];
	}

	public override int playerCount { get { return players.Count; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	internal RoomInfo ForLobby()
	{
		var lobbyProps = new Hashtable();
		foreach (var k in lobbyKeys) if (customProperties.ContainsKey(k)) lobbyProps[k] = customProperties[k];
		return new RoomInfo { name = name, maxPlayers = maxPlayers, open = open, visible = visible, customProperties = lobbyProps, count = players.Count };
	}
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
	public double timestamp;
	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view) { this.sender = sender; this.timestamp = timestamp; photonView = view; }
	public override string ToString() { return "[PhotonMessageInfo: sender " + sender + ", view " + (photonView ? photonView.viewID : 0) + ", t " + timestamp + "]"; }
}

public class PhotonStream
{
	readonly List<object> data;
	int next;
	public PhotonStream(bool write, object[] incoming) { isWriting = write; data = incoming == null ? new List<object>() : incoming.ToList(); }
	public bool isWriting { get; private set; }
	public void Serialize<T>(ref T value)
	{
		// When writing, the value is dropped here, unlike PUN, which adds it to the stream sent to
		// other clients.
		if (!isWriting && next < data.Count) value = (T)data[next++];
	}
}
