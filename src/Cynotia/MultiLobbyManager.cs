/*
 * Connects to the Photon cloud, sets the player's name and properties once in the lobby, and
 * routes lobby input. Choosing a stage opens the room list. Creating a room stores the stage on
 * User and loads its scene, where MultiGameManager reads it to join or create the room.
 */
using System.Linq;
using System.Collections;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Cynotia
{
    public class MultiLobbyManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
    {
        public PopupRoomList popup_roomList;
        public PopupCreateRoom popup_createRoom;
        public PopupOption popup_option;

        protected override void Awake()
        {
            base.Awake();
            
            // Fixes the region to US, so ConnectToBestCloudServer in Start uses that region.
            PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.us);
        }

        void Start()
        {
            // Connects only when no connection exists, so coming back from a game scene that is
            // still connected does not reconnect.
            if (!PhotonNetwork.connected)
            {
                if (App.ins.useTestServer)
                {
                    PhotonNetwork.PhotonServerSettings.AppID = App.ins.testServerAppId;
                }
                else
                {
                    PhotonNetwork.PhotonServerSettings.AppID = App.ins.mainServerAppId;
                }

                // serverVersion is passed as the game version, so only clients with the same value
                // meet in the lobby.
                PhotonNetwork.ConnectToBestCloudServer(App.ins.serverVersion);
                JUi.instance.Show_msg(JLang.Get("Now connecting to game lobby...","게임로비에 연결하는 중입니다."));
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape closes the most recently opened popup first, and leaves for the title
                // only when none are open.
                if (JPopup.instance.activePopups.Count > 0)
                {
                    JPopup.instance.HideCustomPopup(JPopup.instance.activePopups.Last().GetComponent<UIPanel>());
                }
                else
                {
                    App.ins.LoadLevel("cynotia_1_title");
                }
            }
        }

        void OnJoinedLobby()
        {
            JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Connected successfully.","접속 완료"), 1f);
            PhotonNetwork.player.name = User.ins.s.userName;
			PhotonNetwork.player.SetCustomProperties(new Hashtable(){{"lv",User.ins.s.lv}});
			// Each SetCustomProperties call merges its key into the existing properties, so "lv"
			// and "id" are both kept.
			PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "id", User.ins.s.userName + PhotonNetwork.time } });
        }

        public void OnClick_option()
        {
            popup_option.Show();
        }
            
        public void OnClick_multiplayGameTileStart(Stage stage)
        {
            var list = PhotonNetwork.GetRoomList().ToList();
            // Matches rooms whose lobby-visible "sceneName" equals the stage's scene.
            var rooms = list.FindAll(x => (string)x.customProperties["sceneName"] == stage.s1.sceneName);

            popup_roomList.Show(stage);
        }

        public void CreateMultiGameRoom(Stage stage)
        {
            User.ins.selectedStage = stage;
            App.ins.LoadLevel(stage.s1.sceneName);
        }
    }
}
