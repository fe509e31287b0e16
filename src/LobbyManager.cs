using System.Linq;
using UnityEngine;
using FullInspector;

public class LobbyManager : BaseBehavior {
	
	
	public PopupRoomList				popup_roomList;
	public PopupCreateRoom				popup_createRoom;
	public Cynotia.PopupOption				popup_option;
	
	void Start () {
		if(!PhotonNetwork.connected) {
			// The AppID has to be set before connecting because it picks which Photon application,
			// test or main, is reached.
			if(App.ins.useTestServer) {
				PhotonNetwork.PhotonServerSettings.AppID = App.ins.testServerAppId;
			}else{
				PhotonNetwork.PhotonServerSettings.AppID = App.ins.mainServerAppId;
			}
			// The server version, as on the reconnect after a region change, so clients with
			// different versions do not see each other's rooms.
			PhotonNetwork.ConnectToBestCloudServer(App.ins.serverVersion);
			JUi.instance.Show_msg("Now connecting to game lobby...");
		}
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			// Back closes the topmost popup first and only leaves to the title with none open.
			if(JPopup.instance.activePopups.Count>0) {
				JPopup.instance.HideCustomPopup(JPopup.instance.activePopups.Last().GetComponent<UIPanel>());
			}else{
				App.ins.LoadLevel("1_title");
			}
		}
	}
	void OnJoinedLobby() {
		JUi.instance.PopMessage(JUi.MsgType.Notice,"Connected successfully.",1);
	}
	
	public void OnClick_option(){
		popup_option.Show();
	}
}
