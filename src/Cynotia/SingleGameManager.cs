/*
 * Runs the offline single-player stage on Photon offline mode. An existing connection is dropped
 * first; OnDisconnectedFromPhoton then switches to offline mode and creates a local room, so the
 * network code used in multiplayer still works. Joining the room sets the player as blue, runs the
 * configured join actions and starts IEnum_start. That coroutine places the ship, waits for the
 * countdown and starts the timer. The timer running out or the player's death ends the game with a
 * result showing the gold earned since the start.
 */
using System;
using UnityEngine;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Hashtable = ExitGames.Client.Photon.Hashtable;


namespace Cynotia
{
    public class SingleGameManager : BaseBehavior
    {
		Transform localPlayer;
		public Transform startingPoint;
		/// <summary>
		/// Invoked in list order each time the offline room is joined.
		/// </summary>
		public List<UnityEvent> action_onJoined;

        GameUiManager um;
        J.EventManager em;
        SpaceshipCam cam;
        int userGoldAtGameStart;
        bool isPause;

        protected override void Awake()
        {
            if (!enabled)
            {
                Destroy(this);
            }
            base.Awake();
            um = FindObjectOfType<GameUiManager>();
            em = FindObjectOfType<J.EventManager>();
            cam = FindObjectOfType<SpaceshipCam>();
            localPlayer = FindObjectOfType<JSpaceshipMovement>().transform;
        }

        void Start()
        {
            Resources.UnloadUnusedAssets();

            // When connected, creating the room waits for OnDisconnectedFromPhoton after the
            // disconnect.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            else
            {
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.CreateRoom("offLineRoom");
            }
        }
        
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The pause uses Time.timeScale = 0, which also stops the WaitForSeconds-based
                // timer. Escape again, or "No", restores time and audio.
                if (isPause)
                {
                    isPause = false;
                    AudioListener.pause = false;
                    Time.timeScale = 1;
                    JPopup.instance.HidePopupYesNo();
                }
                else
                {
                    isPause = true;
                    AudioListener.pause = true;
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                    Time.timeScale = 0;
                    JPopup.instance.ShowPopupYesNo(JLang.Get("Quit","종료"),JLang.Get("Are you sure to quit?","정말로 종료하시겠습니까?"),() => {
                        Time.timeScale = 1;
                        AudioListener.pause = false;
						// Leaving offline mode and clearing the team lets the lobby connect and
						// rooms start without a team.
						PhotonNetwork.offlineMode = false; 
						PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", null } });
                        JSceneManager.instance.ShowInterstisialAds();
                        App.ins.LoadLevel("cynotia_2_lobby");
                    },() => {
                        isPause = false;
                        AudioListener.pause = false;
                        Time.timeScale = 1;
                    });		
				}
            }
        }

        void OnDisconnectedFromPhoton()
        {
            if (!enabled)
                return;
            
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("offLineRoom");
		}

		void OnJoinedRoom()
		{
			PhotonNetwork.player.name = User.ins.s.userName;
			// The player is always on the blue team offline; the death message colors it blue to
			// match.
			PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", "blue" } });
			PhotonNetwork.player.SetCustomProperties(new Hashtable(){{"lv",User.ins.s.lv}});
			StartCoroutine("IEnum_start");

			foreach (var action in action_onJoined)
			{
				action.Invoke();
			}
		}

		IEnumerator IEnum_start()
		{
			GameObject player = GameObject.Find("player");
			player.transform.position = startingPoint.position;
			player.transform.rotation = startingPoint.rotation;
			player.GetComponent<SpaceShipCustomizer>().Init("blue");
			// Control stays off until the countdown coroutine on the UI manager finishes.
			player.GetComponent<JSpaceshipMovement>().canControl = false;
			yield return um.StartCoroutine("IEnum_countDown");
			player.GetComponent<JSpaceshipMovement>().canControl = true;

            // Snapshot for the result screen: gold earned is the current gold minus this value.
            userGoldAtGameStart = User.ins.s.gold;
            
			um.ShowControlUi();
			um.ShowAttackUi();
            
            em.StartMonitorEvent();

			StartCoroutine("IEnum_checkLeftTime");
		}

        IEnumerator IEnum_checkLeftTime()
        {
            float leftTime = User.ins.selectedStage.timeLimit;
            // With a timeLimit of 60, the label shows 60, 59.5, … 0.5, and the result appears
            // after 60 seconds of scaled time.
            while (leftTime> 0)
            {
                um.r.lb_leftTime.text = J.Methods.GetMinuteAndSecond(leftTime);
                yield return new WaitForSeconds(0.5f);
                leftTime -= 0.5f;
            }
            JPopup.instance.ShowGameResult(3f, false, User.ins.s.gold - userGoldAtGameStart, 0);
        }
        
        public void ActionOnPlayerDestroyed(string attackerName)
        {
            StartCoroutine("IEnum_actionOnPlayerDestroyed", attackerName);
        }

        IEnumerator IEnum_actionOnPlayerDestroyed(string attackerName)
        {
            string myName = J.Methods.GetColorString("blue", ("<Lv."+User.ins.s.lv+">"+User.ins.s.userName));
            JUi.instance.ShowTextList(J.Methods.GetColorString("red", attackerName) + " destroyed " + myName + ".");

            // Stops the timer so the result is not shown a second time when time runs out.
            StopCoroutine("IEnum_checkLeftTime");
            yield return new WaitForSeconds(2f);
            localPlayer.GetComponent<JSpaceshipMovement>().Reset(false);
            
            JPopup.instance.ShowGameResult(3f, false, User.ins.s.gold - userGoldAtGameStart, 0);
        }
    }
}
