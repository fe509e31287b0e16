using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameRoomManager : Photon.MonoBehaviour {
	
	public PopupRoomList				popup_roomList;
	public List<Cynotia.Stage>				roomCategories;
	public GameObject 					p_listItemRoomCategory;
	public Transform					root_listItemRoomCategory;
	public List<GameObject>				ins_listItemRoomCategories;
	public List<RoomInfo> 				rooms = new List<RoomInfo>();
	
	public PopupCreateRoom 				popup_createRoom;
	
	void Start () {
		for(int i=0;i<roomCategories.Count;i++){
			GameObject ins_listItem = Instantiate(p_listItemRoomCategory) as GameObject;
			ins_listItem.transform.parent = root_listItemRoomCategory;
			ins_listItem.transform.localScale = Vector3.one;
			// Rows stack downward 110 units apart: row 0 at y=0, row 2 at y=-220.
			ins_listItem.transform.localPosition = new Vector3(0,-110*i,0);
			ins_listItem.GetComponent<ListItemRoomCategory>().Init(roomCategories[i]);
			ins_listItemRoomCategories.Add(ins_listItem);
		}
		root_listItemRoomCategory.GetComponent<UIScrollView>().ResetPosition();
		
		// If the lobby was joined before this scene loaded, that list update has already passed,
		// so the counts are filled in here.
		if (PhotonNetwork.insideLobby){
			OnReceivedRoomListUpdate();
	    }
	}
	
	/// <summary>
	/// Creating and joining both lead to the same level; a created room is joined too, so this
	/// alone loads it.
	/// </summary>
	void OnJoinedRoom() {
		App.ins.LoadLevel("dust");
	}
	
	void OnReceivedRoomListUpdate() {
	    rooms = PhotonNetwork.GetRoomList().ToList();
		for(int i=0;i<ins_listItemRoomCategories.Count;i++){
			ListItemRoomCategory listItem = ins_listItemRoomCategories[i].GetComponent<ListItemRoomCategory>();
			
			// Rooms match a category by their "sceneName" custom property; a room without it casts
			// to null and matches no named stage.
			List<RoomInfo> roomsByCategory = rooms.FindAll(x => (string)x.customProperties["sceneName"] == listItem.stage.s1.sceneName);
			listItem.UpdateUi(roomsByCategory);
		}
	}

	public void OnClick_createRoom(){
		TpsUser.ins.stage = null;
	}
	
	/// <summary>
	/// Made as the space-ship game makes its rooms, from the chosen stage; "content" and
	/// "sceneName" are listed in the lobby so the categories can count and show them.
	/// </summary>
	public static void CreateRoom(){
		Cynotia.Stage.S1 s1 = TpsUser.ins.stage.s1;
		Hashtable hash_room = new Hashtable();
		hash_room.Add("content", FullInspector.SerializationHelpers.SerializeToContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>(s1));
		hash_room.Add("sceneName", s1.sceneName);
		hash_room.Add("scoreRed", 0);
		hash_room.Add("scoreBlue", 0);
		hash_room.Add("roundDuratoin", s1.roundDuration);

		RoomOptions ro = new RoomOptions();
		ro.customRoomProperties = hash_room;
		ro.maxPlayers = s1.maxPlayers;
		ro.isOpen = true;
		ro.isVisible = true;
		ro.customRoomPropertiesForLobby = new string[]{"content","sceneName","scoreRed","scoreBlue"};
		// The server name is unique, as the space-ship game names its rooms; the title travels in "content".
		PhotonNetwork.CreateRoom(PhotonNetwork.time.ToString(), ro, new TypedLobby());
	}
}
