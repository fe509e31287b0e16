/*
 * Runs a multiplayer team round on Photon, from joining a room to respawning and starting new
 * rounds. Start joins or creates the room named by the selected stage, and OnJoinedRoom publishes
 * the player's ship data and shows the pause popup. Spawn puts the local player on a team spawn
 * point, waits for the UI countdown and starts IEnum_fsm, which counts the round down and then
 * runs the intermission. Only the master client decrements leftTime, and OnPhotonSerializeView
 * streams it to the other clients. A death runs IEnum_actionOnPlayerDestroyed, which announces the
 * kill to every client and, if the round is still in play, respawns the player on the same team.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Cynotia
{
    public class MultiGameManager : BaseBehavior<FullInspector.FullSerializerSerializer>
    {
        /// <summary>
        /// IEnum_spawn picks a random entry from the chosen team's list, so that list needs at
        /// least one point.
        /// </summary>
        public List<Transform> spawnPoints_blue;
        public List<Transform> spawnPoints_red;

        GameUiManager um;
        /// <summary>
        /// Seconds left in the round. The master sets it from the stage's roundDuration on joining
        /// and at each new round; other clients get it through OnPhotonSerializeView.
        /// </summary>
        float leftTime = 100;
        float roundDuration;
        /// <summary>
        /// Found by the "Player" tag in Start. The initial position and rotation stored below are
        /// where the player is moved back to after a death or at round end.
        /// </summary>
        GameObject localPlayer;
        Vector3 localPlayerInitPos;
        Quaternion localPlayerInitRot;
        /// <summary>
        /// False only while a round is in play; the respawn sequence in
        /// IEnum_actionOnPlayerDestroyed runs only when this is false.
        /// </summary>
        public bool isPause = true;
        PhotonView pView;
        /// <summary>
        /// Cleared at round end, so the next Spawn publishes the team and zeroed kills and deaths
        /// again and re-announces the join.
        /// </summary>
        bool isLocalPlayerChooseTeam;

        void Awake()
        {
            if (!enabled)
            {
                Destroy(this);
            }

            base.Awake();
            um = FindObjectOfType<GameUiManager>();
            pView = GetComponent<PhotonView>();
        }

        void Start()
        {
            Resources.UnloadUnusedAssets();

            // Creates or joins a room only when reached from the lobby; otherwise it goes back to
            // the lobby scene.
            if (PhotonNetwork.insideLobby)
            {
                CreateRoom();
            }
            else
            {
                App.ins.LoadLevel("cynotia_2_lobby");
            }
            
            // The start pose is recorded here, before any spawn moves the player.
            localPlayer = GameObject.FindWithTag("Player");
            localPlayerInitPos = localPlayer.transform.position;
            localPlayerInitRot = localPlayer.transform.rotation;
            
            
            string eng = "Now connecting to the game room and Loading Ads.\nPlease understand Ads to maintain server and inprove the game.";
            string kor = "게임룸에 접속중입니다. 곧 광고가 로딩됩니다. 광고는 서버유지와 게임개선을 위해 필요하니 부디 이해부탁드립니다.";
            JUi.instance.Show_msg(JLang.Get(eng, kor));
            
            JSceneManager.instance.ShowInterstisialAds();
        }

        void CreateRoom()
        {
            string roomName = string.Empty;
            if (User.ins.selectedStage.s1.photonRoomName == null)
            {
                // With no stored name, the current network time becomes the name, and it is
                // written back so later calls with the same stage reuse that room.
                roomName = PhotonNetwork.time.ToString();
                User.ins.selectedStage.s1.photonRoomName = roomName;
            }
            else
            {
                roomName = User.ins.selectedStage.s1.photonRoomName;
            }

            Hashtable hash_room = new Hashtable();
            string roomContent_forJson = SerializationHelpers.SerializeToContent<Stage.S1, FullInspector.FullSerializerSerializer>(User.ins.selectedStage.s1);
            hash_room.Add("content", roomContent_forJson);
            hash_room.Add("scoreRed", 0);
            hash_room.Add("scoreBlue", 0);
            // This key is spelled "roundDuratoin", so any reader must use that spelling; it is not
            // in the lobby list below, so it is visible only inside the room.
            hash_room.Add("roundDuratoin", User.ins.selectedStage.s1.roundDuration);
            hash_room.Add("sceneName", User.ins.selectedStage.s1.sceneName);

            RoomOptions ro = new RoomOptions();
            ro.customRoomProperties = hash_room;
            ro.maxPlayers = User.ins.selectedStage.s1.maxPlayers;
            ro.isOpen = true;
            ro.isVisible = true;
            // Only these keys reach the room list in the lobby, where MultiLobbyManager filters
            // rooms by "sceneName".
            ro.customRoomPropertiesForLobby = new string[]{"content","scoreRed","scoreBlue","sceneName"};
            TypedLobby tl = new TypedLobby();
            // Joins the room if one with this name exists; otherwise it creates the room with
            // these options.
            PhotonNetwork.JoinOrCreateRoom(roomName, ro, tl);
        }

        public void Spawn(string teamName)
        {
            // Ends any running round timer or pending respawn first, so at most one IEnum_fsm runs
            // after the new spawn.
            StopAllCoroutines();
            StartCoroutine("IEnum_spawn", teamName);
        }

        IEnumerator IEnum_spawn(string teamName)
        {
            if (!isLocalPlayerChooseTeam) // if first spawn
            {
                // The team, lv, kills and deaths properties are read later by the kill message,
                // the disconnect message and the scoreboard keys.
                isLocalPlayerChooseTeam = true;
                Hashtable hash = new Hashtable();
                hash.Add("team", teamName);
                hash.Add("lv", User.ins.s.lv);
                hash.Add("kills", 0);
                hash.Add("deaths", 0);
                PhotonNetwork.player.SetCustomProperties(hash);
                SendTextListMessage(J.Methods.GetColorString(teamName, ("<Lv."+User.ins.s.lv+"> "+User.ins.s.userName)) + " joined " + J.Methods.GetColorString(teamName, (teamName + " team.")));
            }

            // Any team name other than "blue" uses the red points. Random.Range with ints excludes
            // the upper bound, so a list of 3 gives index 0, 1 or 2.
            List<Transform> spawnPoints = teamName == "blue" ? spawnPoints_blue : spawnPoints_red;
            Transform spawnRoot = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
            // This is not awaited, so the move to the spawn point runs during the countdown.
            StartCoroutine(IEnum_movePosAndRot(localPlayer.transform, spawnRoot.position, spawnRoot.rotation, 0.5f));

            yield return um.StartCoroutine("IEnum_countDown");

            um.ShowControlUi();
            um.ShowAttackUi();
            StartCoroutine("IEnum_fsm");

            localPlayer.GetComponent<SpaceShipCustomizer>().Init(teamName);
        }
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(um.r.popup_tdmPause.isShown)
                {
                    um.r.popup_tdmPause.Hide();
                }
                else
                {
                    // Frees unused assets and memory before showing the pause popup.
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                    um.r.popup_tdmPause.Show();   
                }
            }
        }
        
        IEnumerator IEnum_fsm()
        {
            // With a roundDuration of 100, the master steps 100, 99.5, … 0, -0.5, so the loop ends
            // after about 100.5 seconds. Other clients leave the loop when a streamed value goes
            // below zero.
            while (leftTime >= 0)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    leftTime -= 0.5f;
                }
                
                um.r.lb_leftTime.text = J.Methods.GetMinuteAndSecond(leftTime);

                yield return new WaitForSeconds(0.5f); // cumulating error is very little..
            }
            isPause = true;

            // Cancels any pending respawn, so a death just before the round ends does not respawn
            // the player into the intermission.
            StopCoroutine("IEnum_actionOnPlayerDestroyed");
            JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Round End","라운드 종료"), 2f);
            SpaceShip ship = localPlayer.GetComponentInChildren<SpaceShip>();
            
            if(ship)
            {
                // PhotonNetwork.Destroy removes the networked ship on every client.
                PhotonNetwork.Destroy(ship.gameObject);
            }
            
            localPlayer.GetComponent<JSpaceshipMovement>().Reset(false);
            yield return StartCoroutine(IEnum_movePosAndRot(localPlayer.transform, localPlayerInitPos, localPlayerInitRot, 0.3f));
            um.r.popup_tdmPause.Show();
            yield return new WaitForSeconds(2f);
            JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Next round will be started soon.","곧 다음 라운드가 시작됩니다."), 2f);
            yield return new WaitForSeconds(5f);

            //Next Round
            JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("New round started.","새로운 라운드 시작"), 2f);

            #region reset all values
            // Only the master resets the timer; other clients pick it up from the stream.
            if (PhotonNetwork.isMasterClient)
            {
                leftTime = User.ins.selectedStage.s1.roundDuration;
            }
            isPause = false;
            isLocalPlayerChooseTeam = false;
            // With no team set, the disconnect message shows this player in green until a team is
            // chosen again.
            PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", null } });
            #endregion
        }

        IEnumerator IEnum_movePosAndRot(Transform obj, Vector3 targetPos, Quaternion targetRot, float speedFactor)
        {
            float t = 0;
            while (t < 1f)
            {
                // t grows by half the fixed timestep per physics step: at 0.02 s that is 0.01, so
                // the move takes about 100 steps, about 2 s. Each Lerp starts from the current
                // pose, so the motion eases out, and the last step, at t ≥ 1, lands exactly on the
                // target.
                t += Time.fixedDeltaTime * 0.5f;
                obj.position = Vector3.Lerp(obj.position, targetPos, t);
                obj.rotation = Quaternion.Lerp(obj.rotation, targetRot, t);
                yield return new WaitForFixedUpdate();
            }
        }

        public void ActionOnPlayerDestroyed(PhotonPlayer attacker)
        {
            // Started by name so that IEnum_fsm can cancel it with StopCoroutine at round end.
            StartCoroutine("IEnum_actionOnPlayerDestroyed", attacker);
        }

        /// <summary>
        /// The team and lv properties of both players must be set before this runs, or the names
        /// show without them. A death with no attacker (a collision) names "Unknown".
        /// </summary>
        IEnumerator IEnum_actionOnPlayerDestroyed(PhotonPlayer attacker)
        {
            string attackerName = attacker != null ? J.Methods.GetColorString((string)attacker.customProperties["team"], ("<Lv."+attacker.customProperties["lv"]+">"+attacker.name)) : J.Methods.GetColorString("red", "Unknown");
            string myName = J.Methods.GetColorString((string)PhotonNetwork.player.customProperties["team"], ("<Lv."+PhotonNetwork.player.customProperties["lv"]+">"+PhotonNetwork.player.name));
            
            // Goes to all clients through the RPC, so everyone's text list shows the kill.
            SendTextListMessage(attackerName + " destroyed " + myName + ".");

            // During the intermission, only the message is sent; IEnum_fsm handles resetting the
            // player.
            if (isPause == false)
            {
                yield return new WaitForSeconds(5f);
            
                isPause = true;
                localPlayer.GetComponent<JSpaceshipMovement>().Reset(false);
                yield return StartCoroutine(IEnum_movePosAndRot(localPlayer.transform, localPlayerInitPos, localPlayerInitRot, 0.3f));
                JSceneManager.instance.ShowInterstisialAds();
                um.r.popup_tdmPause.Show();
                yield return new WaitForSeconds(2f);
                JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Prepare Respawn","잠시후 리스폰 됩니다."), 2f);
                yield return new WaitForSeconds(5f);

                JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Respawn", "리스폰"), 2f);
                um.r.popup_tdmPause.Hide();
                // The player respawns on the team stored in its own Photon properties.
                Spawn((string)PhotonNetwork.player.customProperties["team"]);
                isPause = false;
            }
        }

        public void SendTextListMessage(string msg)
        {
            // PhotonTargets.All includes the sender, so the local text list shows the message too.
            pView.RPC("Rpc_sendTextListMsg", PhotonTargets.All, msg);
        }

        void OnJoinedRoom()
        {
            if (!enabled)
                return;
            
            JUi.instance.Hide_msg();

            if (PhotonNetwork.isMasterClient)
            {
                leftTime = User.ins.selectedStage.s1.roundDuration;
            }

            // Green marks a player who has no team yet.
            SendTextListMessage(J.Methods.GetColorString(Color.green, ("<Lv."+User.ins.s.lv+"> "+PhotonNetwork.player.name)) + " entered this room.");

            um.r.popup_tdmPause.Show();
            
            // The first ship in the user's list is published as "shipData" for other clients. The
            // list must have at least one ship.
            string jsonSpaceShip = SerializationHelpers.SerializeToContent<SpaceShip.S, FullInspector.FullSerializerSerializer>(User.ins.s1.myShips[0]);
            PhotonPlayer myself = PhotonNetwork.player;
            myself.SetCustomProperties(new Hashtable(){{"shipData",jsonSpaceShip}});
            
        }

        void OnPhotonPlayerDisconnected(PhotonPlayer remotePlayer)
        {
            // Every client gets this callback, so the message is shown locally instead of sent by
            // RPC.
            string team = (string)remotePlayer.customProperties["team"];
            // "lv" is unboxed to int, so the leaving player must have it set; the lobby sets it in
            // OnJoinedLobby.
            int lv = (int) remotePlayer.customProperties["lv"];
            
            if (team == null || team == string.Empty)
            {
                JUi.instance.ShowTextList(J.Methods.GetColorString(Color.green, ("<Lv."+lv+"> "+remotePlayer.name)) + " left this room.");
            }
            else
            {
                JUi.instance.ShowTextList(J.Methods.GetColorString(team, ("<Lv."+lv+"> "+remotePlayer.name)) + " left this room.");
            }
        }

        void OnLeftRoom()
        {
            if (!enabled)
                return;
            
            // Clears the team and zeroes the score properties, and keeps "lv" for the next room.
            PhotonPlayer myself = PhotonNetwork.player;
            Hashtable hash = new Hashtable();
            hash.Add("team", null);
            hash.Add("kills", 0);
            hash.Add("deaths", 0);
            myself.SetCustomProperties(hash);
        }

        void OnDisconnectedFromPhoton()
        {
            if (!enabled)
                return;
            
            // While an interstitial ad is open or a banner was clicked, a disconnect does not send
            // the player back to the lobby.
            if(JSceneManager.instance.isInterstisialAdsOpen)
                return;
            
            if(JSceneManager.instance.isBannerClicked)
                return;

            JUi.instance.Show_msg(JLang.Get("Server disconnected.", "서버와의 연결이 종료되었습니다."));
            App.ins.LoadLevel("cynotia_2_lobby");
        }

        [RPC]
        void Rpc_sendTextListMsg(string msg)
        {
            JUi.instance.ShowTextList(msg);
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Serialize with ref writes leftTime on the sending side and overwrites it with the
            // received value on the reading side.
            stream.Serialize(ref leftTime);
        }
    }
}
