/*
 * Shows Photon server statistics, refreshed every second, and lets the user switch cloud region.
 * Start launches the monitoring coroutine, reads the cached region name from PlayerPrefs and hooks
 * the change button. Picking a region overrides the best cloud server and disconnects.
 * OnDisconnectedFromPhoton then reconnects with App.ins.serverVersion.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

public class ServerManager : BaseBehavior 
{
	public CloudRegionCode[] servers;
	public UILabel lb_serverInfo;
	public GameObject btn_changeServer;

	string regionCode;

	public CloudRegionCode[] regionCodes;

	void Start ()
	{
		// Starting the coroutine by name lets StopCoroutine with the same string end it.
		StartCoroutine ("IEnum_monitoring");

		regionCode = PlayerPrefs.GetString ("PUNCloudBestRegion");

		if(!btn_changeServer)
		{
			print ("서버변경 버튼을 연결하세요.");
		}

		UIEventListener.Get (btn_changeServer).onClick += OnClick_changeServer;
	}

	void OnJoinedLobby()
	{
		// The name is read again after joining the lobby, because it can change after the read in
		// Start.
		regionCode = PlayerPrefs.GetString ("PUNCloudBestRegion");
	}


	IEnumerator IEnum_monitoring()
	{
		

		while(true)
		{
			if(PhotonNetwork.connected)
			{
				int playersInLobby = PhotonNetwork.countOfPlayers;
				int playersInRoom = PhotonNetwork.countOfPlayersInRooms;
				float ping = PhotonNetwork.GetPing();
				int roomCnt = PhotonNetwork.countOfRooms;

				lb_serverInfo.text = "Server : " + regionCode + "\nPing : " + ping + "ms" 
				+ "\nPlayers in Server : " + playersInLobby
				+ "\nPlayers on Gaming : " + playersInRoom
				+ "\nRooms : " + roomCnt;
			}
			else
			{
				lb_serverInfo.text = "Now Connecting...";
			}

			// The label updates once per second. The loop itself never exits.
			yield return new WaitForSeconds (1.0f);
		}

	}

	void OnClick_changeServer(GameObject go)
	{
		string[] btnStrings = new string[regionCodes.Length];
		// Each button gets a one-element argument array holding its region. The shared lambda
		// reads args[0] and does not capture i.
		object[][] objs = new object[regionCodes.Length][];
		System.Action<object[]>[] actions = new System.Action<object[]>[regionCodes.Length];
		for (int i = 0; i < regionCodes.Length; i++) {
			btnStrings [i] = "Server - " + regionCodes [i].ToString ();
			objs [i] = new object[1];
			objs [i] [0] = regionCodes [i];
			actions [i] = (args) => 
			{
				PhotonNetwork.OverrideBestCloudServer((CloudRegionCode)args[0]);
				PhotonNetwork.Disconnect();
				JUi.instance.Show_msg(JLang.Get("Now Changing Server","서버 변경중"));
			};
		}
		JPopup.instance.ShowPopupList ("Change Server", btnStrings, objs, actions);

	}

	void OnDisconnectedFromPhoton()
	{
		// Any disconnect triggers a reconnect, not only a server change.
		PhotonNetwork.ConnectToBestCloudServer (App.ins.serverVersion);
	}


}
