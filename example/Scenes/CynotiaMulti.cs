/*
 * Adds the lobby's multiplayer objects under the given UI root and connects them. These are
 * MultiLobbyManager, a ServerManager offering four regions, a room-list popup and a create-room
 * popup. The create popup's next action is a single event whose only listener is
 * MultiLobbyManager.CreateMultiGameRoom, and the manager keeps references to both popups. A button
 * lists two rooms held by other players by calling RemoteRoom. RemoteRoom serializes a Stage.S1
 * with FullInspector and registers it with PhotonNetwork.AddRemoteRoom, together with the lobby
 * properties rooms carry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Build;

// The lobby's multiplayer part.
public static partial class Scenes
{
	/// <summary>Under the UI Root: "MultiLobbyManager" (connects; a multiplay tile calls OnClick_multiplayGameTileStart),
	/// "ServerManager" (lb_serverInfo, btn_changeServer), popup_roomList (rows, btn_createRoom, btn_close) and
	/// popup_createRoom (input_roomTitle, input_roomPw, slider_maxPlayers, btn_mode, btn_next, btn_close).</summary>
	static void LobbyMulti(Transform uiRoot)
	{
		var mlm = Add<Cynotia.MultiLobbyManager>("MultiLobbyManager", uiRoot);

		var sm = Add<ServerManager>("ServerManager", uiRoot);
		sm.transform.localPosition = new Vector3(-500, 300, 0);
		sm.lb_serverInfo = Label("lb_serverInfo", sm.transform, "");
		// The cast selects the overload that takes a callback plus a caption, because a bare null
		// would fit more than one Button overload. The button is given no handler here.
		sm.btn_changeServer = Button("btn_changeServer", sm.transform, (EventDelegate.Callback)null, "Change server");
		// The regions are listed in this order: eu, us, asia, jp.
		sm.regionCodes = new[] { CloudRegionCode.eu, CloudRegionCode.us, CloudRegionCode.asia, CloudRegionCode.jp };


		var list = Add<PopupRoomList>("popup_roomList", uiRoot);
		Add<UIPanel>(list.gameObject, p => p.depth = 26);
		Label("lb_title", list.transform, "Rooms");
		// The row prefab comes from RoomRow, and the list of row instances starts empty.
		list.p_listItem = RoomRow();
		list.ins_lis = new List<PopupRoomListItem>();
		list.scrollView = Add<UIScrollView>("Scroll View", list.transform);
		list.scrollBar = Add<UIScrollBar>("scrollBar", list.transform);
		Button("btn_createRoom", list.transform, list, "OnClick_createNewRoom", "Create room");
		Button("btn_close", list.transform, list, "Hide", "Close");
		Hidden(list.gameObject);

		var create = Add<PopupCreateRoom>("popup_createRoom", uiRoot);
		Add<UIPanel>(create.gameObject, p => p.depth = 27);
		Label("lb_title", create.transform, "Create room");
		create.lb_map = Label("lb_map", create.transform, "");
		create.lb_mode = Label("lb_mode", create.transform, "Team Death Match");
		create.lb_maxPlayers = Label("lb_maxPlayers", create.transform, "");
		// Each input is a child object with a UIInput whose label is a new empty child Label.
		UIInput Input(string name) { var go = Go(name, create.transform); return Add<UIInput>(go, i => i.label = Label("Label", go.transform, "")); }
		create.input_roomTitle = Input("input_roomTitle");
		create.input_roomPw = Input("input_roomPw");
		// Only the password input gets its own UIWidget and BoxCollider.
		Add<UIWidget>(create.input_roomPw.gameObject);
		Add<BoxCollider>(create.input_roomPw.gameObject);
		// The max-players slider starts at 0. Each change sends the current slider value to
		// OnValChanged_maxPlayers.
		var slider = Add<UISlider>("slider_maxPlayers", create.transform, s => s.value = 0);
		slider.onChange.Add(new EventDelegate(() => create.OnValChanged_maxPlayers(slider.value)));
		Button("btn_mode", create.transform, create, "OnClick_changeMode", "Mode");
		Button("btn_next", create.transform, create, "OnClick_next", "Create");
		Button("btn_close", create.transform, create, "Hide", "Close");
		// Pressing Create in the popup invokes this event with a Stage, and its only listener is
		// MultiLobbyManager.CreateMultiGameRoom.
		var next = new UnityEvent<Cynotia.Stage>();
		next.AddListener(mlm.CreateMultiGameRoom);
		create.actions_onClickNext = new List<UnityEvent<Cynotia.Stage>> { next };
		Hidden(create.gameObject);

		mlm.popup_roomList = list;
		mlm.popup_createRoom = create;

		// The host's stand-in for other players on the server: two rooms of the multiplay stage appear in the list.
		var others = Go("OtherPlayers", uiRoot).transform;
		others.localPosition = new Vector3(560, -300, 0);
		// Each press adds two rooms: "Rookies" with 2 of 3 players and "Veterans" with 1 of 8.
		Button("btn_otherRooms", others, () => { RemoteRoom("Rookies", 3, 2); RemoteRoom("Veterans", 8, 1); }, "Others open rooms");
	}

	/// <summary>A room other players opened on a stage ("cynotia_multi1" unless given), with the lobby properties MultiGameManager and GameRoomManager give their rooms.</summary>
	public static RoomInfo RemoteRoom(string title, int maxPlayers, int players, float roundDuration = 300, string scene = "cynotia_multi1")
	{
		// The room name is "room_" plus the title, so "Rookies" becomes "room_Rookies" and two
		// rooms share a name only if their titles match.
		var s1 = new Cynotia.Stage.S1 { sceneName = scene, roomTitle = title, photonRoomName = "room_" + title, maxPlayers = maxPlayers, roundDuration = roundDuration };
		// The whole S1 (scene, title, room name, player cap, round duration) travels as a
		// serialized string under the "content" property.
		var content = FullInspector.SerializationHelpers.SerializeToContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>(s1);
		// The properties pair the content with the scene name and start both team scores at 0. The
		// player count and cap are passed separately.
		return PhotonNetwork.AddRemoteRoom(s1.photonRoomName, new ExitGames.Client.Photon.Hashtable { { "content", content }, { "sceneName", s1.sceneName },
			{ "scoreRed", 0 }, { "scoreBlue", 0 } }, players, maxPlayers);
	}
}
