/*
 * Tracks colliders entering its trigger in one shared detectedObjs list, in two modes that can
 * both be on. Mark mode calls InitDetectable on each new object and keeps it after it leaves.
 * Attack mode takes objects on enemyLayer or layer 4, skips layer 14, calls SetDetectInfo and
 * fires the detected event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using FullInspector;
using Frag.MatchMaking;
using Cynotia;

namespace J
{
	public class Detector : BaseBehavior {

		public bool isForAttack = true;

		public bool isForMarkDetected;


		[InspectorShowIf("isForAttack")]
		public UnityEvent actions_enemyDetected;

		[InspectorShowIf("isForAttack")]
		public UnityEvent acitons_enemyNotDetected;

		[InspectorShowIf("isForAttack")]
		public float detectTime_forLockOn = 3f;

		[InspectorShowIf("isForAttack")]
		public List<Detectable> lockedOnObjs = new List<Detectable>();
		
		public List<GameObject> detectedObjs;

		int enemyLayer;

		GameUiManager um;

		void Awake()
		{
			base.Awake ();
			um = FindObjectOfType<GameUiManager>();
		}


		void Start()
		{
			if(!GetComponentInParent<SpaceShip>())
			{
				Init(gameObject.layer);
			}
		}

		public void Init(int detectorLayer)
		{
			gameObject.layer = detectorLayer;
			// Layer 24 hunts layer 9; any other detector layer hunts layer 8. Under a SpaceShip,
			// Start skips this call, so enemyLayer stays 0 until Init is called.
			enemyLayer = detectorLayer == 24 ? 9 : 8;
		}


		void OnTriggerEnter(Collider col)
		{
			if(isForMarkDetected)
			{
				if(!detectedObjs.Contains(col.gameObject))
				{
					detectedObjs.Add(col.gameObject);
					col.SendMessage("InitDetectable", new DetectionInfo(true, this), SendMessageOptions.DontRequireReceiver);
					um.PlayAudio_detection();
				}
			}

			if(isForAttack)
			{
				if(col.gameObject.layer == 14)
				{
					return;
				}

				if(col.gameObject.layer == enemyLayer || col.gameObject.layer == 4)
				{	
					// The list is shared, so an object already added by mark mode gets no
					// SetDetectInfo and no detected event.
					if(!detectedObjs.Contains(col.gameObject))
					{
						detectedObjs.Add(col.gameObject);
						col.SendMessage("SetDetectInfo", new DetectionInfo(true, this), SendMessageOptions.DontRequireReceiver);
						actions_enemyDetected.Invoke();
					}
				}
			}
		}

		void OnTriggerExit(Collider col)
		{
			if(isForMarkDetected)
			{
				return;
			}
			
			if(detectedObjs.Contains(col.gameObject))
			{
				detectedObjs.Remove (col.gameObject);
				col.SendMessage("InitDetectable", new DetectionInfo(false, this), SendMessageOptions.DontRequireReceiver);
			}

			// Checked on every exit, so even an untracked collider leaving fires the not-detected
			// event while the list is empty.
			if(detectedObjs.Count <= 0)
			{
				acitons_enemyNotDetected.Invoke();
			}
		}

		void OnDestroy()
		{		 
			foreach (GameObject go in detectedObjs) 
			{
				if(go && go.GetComponentInChildren<Detectable>())
				{
					go.GetComponentInChildren<Detectable>().Disable();
				}
			}
		}
	}
}
