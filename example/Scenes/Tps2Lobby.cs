using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using static Build;

public static partial class Scenes
{
	/// <summary>A shooter stage (room category); no types given allows every item type.</summary>
	static Cynotia.Stage TpsStage(string scene, int lv, params ItemInfo.Type[] allowed) => new Cynotia.Stage
	{
		s1 = new Cynotia.Stage.S1 { sceneName = scene, requiredLv = lv, maxPlayers = 8, roundDuration = 300, mode = Cynotia.Stage.ObjectiveOfS1.ModeName.TeamDeathMatch },
		allowedItemsTypes = allowed.Length > 0 ? allowed.ToList() : Enum.GetValues(typeof(ItemInfo.Type)).Cast<ItemInfo.Type>().ToList(),
		firstSelectedItemType = ItemInfo.Type.Fist,
	};

	// Shooter lobby: LobbyManager connects; GameRoomManager lists a row per stage; room list and create-room popups; locker button; other players' rooms.
	static void Tps2Lobby()
	{
		var ui = TpsBase("2_lobby");
		Label("lb_title", ui, "Lobby");

		// Popups stay active (off screen) so the rows' Awake finds them; JPopup shows and hides them.
		var roomList = Add<PopupRoomList>("PopupRoomList", ui);
		// The create-room panel gets depth 26, above this one's 24, so NGUI draws it on top when
		// both are showing.
		Add<UIPanel>(roomList.gameObject, p => p.depth = 24);
		roomList.transform.localPosition = new Vector3(0, 800, 0);
		Label("lb_title", roomList.transform, "Rooms");
		roomList.scrollView = Add<UIScrollView>("Scroll View", roomList.transform);
		roomList.scrollBar = Add<UIScrollBar>("scrollBar", roomList.transform);
		roomList.ins_lis = new List<PopupRoomListItem>();
		roomList.p_listItem = RoomRow();
		// These buttons call popup methods by name as strings, so renaming those methods breaks
		// the buttons without a compile error.
		Button("btn_createNewRoom", roomList.transform, roomList, "OnClick_createNewRoom", "Create room");
		Button("btn_close", roomList.transform, roomList, "Hide", "Close");

		var create = Add<PopupCreateRoom>("PopupCreateRoom", ui);
		Add<UIPanel>(create.gameObject, p => p.depth = 26);
		create.transform.localPosition = new Vector3(0, 800, 0);
		create.lb_map = Label("lb_map", create.transform, "");
		create.lb_mode = Label("lb_mode", create.transform, "TDM");
		create.lb_maxPlayers = Label("lb_maxPlayers", create.transform, "8");
		// Each input gets a widget and a BoxCollider so NGUI can send it clicks, plus a child
		// label that the UIInput writes its text into.
		UIInput Input(string name) { var go = Go(name, create.transform); Add<UIWidget>(go); Add<BoxCollider>(go); return Add<UIInput>(go, i => i.label = Label("Label", go.transform, "")); }
		create.input_roomTitle = Input("input_roomTitle");
		create.input_roomPw = Input("input_roomPw");
		var slider = Add<UISlider>("slider_maxPlayers", create.transform);
		// The listener is added before the starting value is set, so a change event from that
		// assignment reaches the popup.
		slider.onChange.Add(new EventDelegate(() => create.OnValChanged_maxPlayers(slider.value)));
		slider.value = 2 / 3f;
		Button("btn_changeMode", create.transform, create, "OnClick_changeMode", "Mode");
		Button("btn_next", create.transform, create, "OnClick_next", "Create");
		Button("btn_close", create.transform, create, "Hide", "Close");

		var rooms = Add<GameRoomManager>("GameRoomManager", ui);
		var onNext = new UnityEvent<Cynotia.Stage>();
		// The stage passed to the event is ignored, because CreateRoom is called static with no
		// arguments.
		onNext.AddListener(_ => GameRoomManager.CreateRoom());
		create.actions_onClickNext = new List<UnityEvent<Cynotia.Stage>> { onNext };
		rooms.popup_roomList = roomList;
		rooms.popup_createRoom = create;
		// "dust" lists no types, so TpsStage allows every ItemInfo.Type for it; "office" needs
		// level 5 and allows only the five types listed.
		rooms.roomCategories = new List<Cynotia.Stage> { TpsStage("dust", 1),
			TpsStage("office", 5, ItemInfo.Type.Fist, ItemInfo.Type.Pistol, ItemInfo.Type.Grenade, ItemInfo.Type.Knife, ItemInfo.Type.Etc) };
		rooms.p_listItemRoomCategory = CategoryRow();
		rooms.root_listItemRoomCategory = Add<UIScrollView>("Scroll View", rooms.transform).transform;
		rooms.ins_listItemRoomCategories = new List<GameObject>();

		var lobby = Add<LobbyManager>("LobbyManager", ui);
		// The lobby gets the same two popup objects as GameRoomManager, not copies.
		lobby.popup_roomList = roomList;
		lobby.popup_createRoom = create;
		Button("btn_locker", ui, () => App.ins.LoadLevel("3_locker"), "Locker");

		// The host's stand-in for other players on the server, as in the space-ship lobby: rooms on the shooter's stages appear in the list.
		var others = Go("OtherPlayers", ui).transform;
		others.localPosition = new Vector3(560, -300, 0);
		// The scene names match the two room categories above, so these rooms belong to those
		// stages' rows.
		Button("btn_otherRooms", others, () => { RemoteRoom("Come On!", 8, 3, scene: "dust"); RemoteRoom("Veterans", 4, 1, scene: "office"); }, "Others open rooms");
		Button("btn_back", ui, () => App.ins.LoadLevel("1_title"), "Back");
	}

	/// <summary>GameRoomManager.p_listItemRoomCategory: the stage's title, room/player count and level; a click joins.</summary>
	static GameObject CategoryRow()
	{
		var go = Go("listItemRoomCategory");
		var row = Add<ListItemRoomCategory>(go);
		row.lb_listItemTitle = Label("lb_listItemTitle", go.transform, "");
		row.lb_roomCount = Label("lb_roomCount", go.transform, "");
		row.lb_requiredLv = Label("lb_requiredLv", go.transform, "");
		// The whole row is wired to OnClick_Join, unlike RoomRow, where a btn_join child calls
		// OnClick_join.
		Wire(go, new EventDelegate(row, "OnClick_Join"));
		return Asset(go);
	}

	/// <summary>PopupRoomList.p_listItem: a room's title and players, and a join button.</summary>
	static PopupRoomListItem RoomRow()
	{
		var go = Go("listItemRoom");
		var row = Add<PopupRoomListItem>(go);
		row.lb_roomTitle = Label("lb_roomTitle", go.transform, "");
		row.lb_info1 = Label("lb_info1", go.transform, "");
		row.lb_info2 = Label("lb_info2", go.transform, "");
		Button("btn_join", go.transform, row, "OnClick_join", "Join");
		// The GameObject that Asset returns is dropped and the component is returned instead,
		// because PopupRoomList.p_listItem is typed as PopupRoomListItem.
		Asset(go);
		return row;
	}
}
