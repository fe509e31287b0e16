/*
 * Room list popup for one stage. Show stores the stage, opens the panel and rebuilds the rows,
 * which are also rebuilt on each room list update. A rebuild sorts all lobby rooms by player
 * count, destroys rows whose rooms are gone, moves the kept rows, creates the missing ones and
 * refreshes the scrollbars. Creating a new room passes the stored stage on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FullInspector;

public class PopupRoomList : BaseBehavior {
	
	public PopupRoomListItem			p_listItem;
	public UIScrollBar 					scrollBar;
	public UIScrollView 				scrollView;
	
	[HideInInspector]
	public List<PopupRoomListItem>		ins_lis;
	[HideInInspector]
	public Cynotia.Stage					stage;
	
	private List<RoomInfo> rooms = new List<RoomInfo>();

	public void Show(Cynotia.Stage stage){
		this.stage = stage;
		JPopup.instance.ShowCustomPopup(GetComponent<UIPanel>(),false);
		
		OnReceivedRoomListUpdate();
	}
	
	public void Hide(){
		JPopup.instance.HideCustomPopup(GetComponent<UIPanel>());
	}
	
	void OnReceivedRoomListUpdate() {
	    rooms = PhotonNetwork.GetRoomList().ToList();
		rooms = rooms.OrderBy(x=>x.playerCount).ToList();
		// Walks backwards so that removing a row does not shift the indices still to visit.
		for(int i=ins_lis.Count-1;i>=0; i--){
			if(rooms.Exists(x=>x.name==ins_lis[i].roomInfo.name)) continue;
			
			GameObject obj = ins_lis[i].gameObject;
			ins_lis.Remove(ins_lis[i]);
			Destroy(obj);
		}
		for(int i=0;i<rooms.Count;i++){
			PopupRoomListItem liItemExist = ins_lis.Find(x=>x.roomInfo.name==rooms[i].name);
			if(liItemExist){
				// Rows sit 110 units apart from y 170 in sort order: index 0 at 170, index 2 at
				// -50.
				liItemExist.transform.localPosition = new Vector3(0,170-110*i,0);
			}else{
				PopupRoomListItem ins_li = Instantiate(p_listItem) as PopupRoomListItem;
				ins_li.transform.parent = transform.FindChild("Scroll View");
				ins_li.transform.localScale = Vector3.one;
				ins_li.transform.localPosition = new Vector3(0,170-110*i,0);
				ins_li.Init(rooms[i]);
				ins_lis.Add(ins_li);
			}
		}
		scrollView.UpdateScrollbars();
	}
	
	public void OnClick_createNewRoom(){
		// The popup is inactive while hidden, where FindObjectOfType cannot see it; each game's lobby manager holds it.
		Cynotia.MultiLobbyManager multiLobby = FindObjectOfType<Cynotia.MultiLobbyManager>();
		// Falls back to LobbyManager's popup when no MultiLobbyManager is in the scene.
		PopupCreateRoom popup = multiLobby ? multiLobby.popup_createRoom : FindObjectOfType<LobbyManager>().popup_createRoom;
		popup.Show(stage);
	}
}
