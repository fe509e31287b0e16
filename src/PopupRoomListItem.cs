/*
 * One room row. Init decodes the room's serialized stage from its "content" property to get the
 * title, and shows the current and maximum players. Join either joins the room by name or stores
 * the decoded stage and loads its scene.
 */
using UnityEngine;

public class PopupRoomListItem : MonoBehaviour {
	
	public RoomInfo				roomInfo;
	public UILabel				lb_roomTitle;
	public UILabel				lb_info1;
	public UILabel				lb_info2;
	
	private Cynotia.Stage.S1			stageS1;
	private int					requiredLv;
	private string				pw;
	
	public void Init(RoomInfo info){
		roomInfo = info;
		print((string)info.customProperties["content"]);
		stageS1 = FullInspector.SerializationHelpers.DeserializeFromContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>((string)info.customProperties["content"]);

		lb_roomTitle.text = stageS1.roomTitle;
		lb_info1.text = info.playerCount+"/"+info.maxPlayers+" Players";
		lb_info2.text = string.Empty;
	}
	
	public void OnClick_join(){
		// The shooter has no Cynotia.User: it joins the room here and GameRoomManager loads the
		// level on OnJoinedRoom.
		if(!Cynotia.User.ins){ PhotonNetwork.JoinOrCreateRoom(roomInfo.name, new RoomOptions(), new TypedLobby()); return; }
		Cynotia.User.ins.selectedStage.s1 = stageS1;
		App.ins.LoadLevel(stageS1.sceneName);
	}
}
