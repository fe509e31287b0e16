using UnityEngine;
using System.Collections.Generic;
using System.Linq;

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
			GameObject obj = Instantiate(p_listItemRoomCategory) as GameObject;
			obj.transform.parent = root_listItemRoomCategory;
			obj.transform.localScale = Vector3.one;
			// Rows stack downward 110 units apart: row 0 at y=0, row 2 at y=-220.
			obj.transform.localPosition = new Vector3(0,-110*i,0);
			obj.GetComponent<ListItemRoomCategory>().Init(roomCategories[i]);
			ins_listItemRoomCategories.Add(obj);
		}
		root_listItemRoomCategory.GetComponent<UIScrollView>().ResetPosition();
		
		// If the lobby was joined before this scene loaded, that list update has already passed,
		// so the counts are filled in here.
		if (PhotonNetwork.insideLobby){
			OnReceivedRoomListUpdate();
	    }
	}
	
	/// <summary>
	/// Creating and joining both lead to the same level.
	/// </summary>
	void OnCreatedRoom() {
		App.ins.LoadLevel("dust");
	}
	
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
	
	public void CreateRoom(){
		
		
	}
}
