/*
 * List entry for one stage. Init sets its title and level labels, and UpdateUi receives the rooms
 * whose scene name matches this stage and shows room and player counts. A click opens the room
 * list, warns about the level, or offers to create a room.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ListItemRoomCategory : MonoBehaviour {
	
	public UILabel				lb_listItemTitle;
	public UILabel				lb_roomCount;
	public UILabel				lb_requiredLv;
	
	[HideInInspector]
	public Cynotia.Stage		stage;
	
	private List<RoomInfo> 		roomInfos;
	private int					playerCount;
	private GameRoomManager 	roomManager;
	private PopupRoomList		popup_roomList;
	
	void Awake () {
		roomManager = FindObjectOfType<GameRoomManager>();
		popup_roomList = FindObjectOfType<PopupRoomList>();
	}
	
	public void Init(Cynotia.Stage roomCategory){
		stage = roomCategory;
		lb_listItemTitle.text = "[ff9900]"+roomCategory.s1.sceneName+"[-]";
		lb_requiredLv.text = "Lv."+roomCategory.s1.requiredLv;
	}

	public void UpdateUi(List<RoomInfo> rooms){
		roomInfos = rooms;
		playerCount = rooms.Sum(x=>x.playerCount);
		
		// Counts of 0 and 1 both take the singular: three rooms holding 2 and 4 players show "3
		// rooms" and "6 players".
		string txt_playerCount = playerCount>1 ? "[sub]"+playerCount+" players[/sub]" : "[sub]"+playerCount+" player[/sub]";
		if(rooms.Count>1){
			lb_roomCount.text = rooms.Count + " rooms\n"+txt_playerCount;
		}else{
			lb_roomCount.text = rooms.Count + " room\n"+txt_playerCount;
		}
		
		if(popup_roomList.stage!=null && popup_roomList.stage.s1.sceneName == stage.s1.sceneName) {
		}
	}
	
	public void OnClick_Join(){
		TpsUser.ins.stage = stage;
		// roomInfos stays null until the first UpdateUi call, so a click before any room list has
		// arrived only shows a wait notice.
		if(roomInfos==null) {
			JUi.instance.PopMessage(JUi.MsgType.Notice,"Now Connecting... Please wait just a moment",1);
			return;
		}
		if(roomInfos.Count>0){
			popup_roomList.Show(stage);
		}else{
			if(stage.s1.requiredLv>TpsUser.ins.lv) {
				JPopup.instance.ShowPopupOk("Level Limitation","Minimum "+stage.s1.requiredLv+"Lv. required",()=>{
					return;
				});
			}else{
				JPopup.instance.ShowPopupYesNo("No Room","Do you want to make one?",
				()=>{
					TpsUser.ins.stage = stage;
					GameRoomManager.CreateRoom();
				},
				()=>{
					return;
				});
			}
		}
	}
}
