/*
 * Draws and drives an on-screen indicator for an object that a Detector reports. The Detector
 * calls InitDetectable or SetDetectInfo by message. InitDetectable, or InitByEventCaster for
 * always-detected objects, starts IEnum_updateIndicator. That coroutine builds the indicator once,
 * then each fixed step places it on screen or as an edge arrow and counts detected time toward
 * lock-on. Lock-on plays IEnum_aniForLockedOn, which finally adds this object to the detector's
 * lockedOnObjs. OnDestroy unlinks the object from its detector and destroys the indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Frag.MatchMaking;
using Cynotia;
using FullInspector;

namespace J
{
	public class DetectionInfo
	{
		public bool isDetected;
		public Detector detector;

		public DetectionInfo(bool isDetected, Detector detector)
		{
			this.isDetected = isDetected;
			this.detector = detector;
		}
	}

	public class Detectable : BaseBehavior {

		public List<EventCaster_onDestroyed> eventCasters;

		public GameObject p_indicator;

		public bool isAlwaysDetected;
		public bool canLockOn = true;

		public Texture2D tex_enemy;
		public Texture2D tex_neutral;
		public Texture2D tex_lockedOn;
		public Texture2D tex_arrow;
		public Color texColor;

		public AnimationCurve curve_forLockedOnIndicatorAni;
		
		public bool isDetected;
		public bool isLockedOn;

		float detectTime_forLockOn = 3f;
		public float detectedTime;

		public Transform indicatorTargetRoot;

		[HideInInspector]
		public GameObject ins_indicator;

		[HideInInspector]
		public bool isOnLockOn;

		Transform root_indicators;
		UITexture uiTex_indicator;
		UILabel lb_dist, lb_name;
		public Detector detector;
		Vector2 resolutionRatio;

		[HideInInspector]
		public PhotonView pView;

		AudioClip sound_lockedOn;

		GameUiManager ui;

		UISlider slider_hp;

		void Start()
		{
			pView = GetComponent<PhotonView>();
			ui = FindObjectOfType<GameUiManager>();
			if(!indicatorTargetRoot)
			{
				indicatorTargetRoot = transform;
			}
		}


		/// <summary>
		/// Runs only for always-detected objects not owned here; restarting the coroutine keeps a
		/// single poll running.
		/// </summary>
		public void InitByEventCaster()
		{
			pView = GetComponent<PhotonView>();
			if (pView && pView.isMine)
			{	
				return;
			}

			if(!isAlwaysDetected)
			{
				return;
			}

			StopCoroutine("IEnum_initByEventCaster");
			StartCoroutine("IEnum_initByEventCaster");
		}

		IEnumerator IEnum_initByEventCaster()
		{
			// Polls every 0.1 s until the Player-tagged object has a SpaceShip child, then uses
			// that ship's detector.
			while(!detector)
			{
				if(GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<SpaceShip>())
				{
					detector = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<SpaceShip>().detector;
				}
				yield return new WaitForSeconds(0.1f);			
			}

			// Lock-on here finishes 0.1 s before the detector's own time, so 3 s becomes 2.9 s.
			detectTime_forLockOn = detector.detectTime_forLockOn - 0.1f;
			StopCoroutine("IEnum_updateIndicator");
			StartCoroutine("IEnum_updateIndicator");
		}

		public void InitDetectable (DetectionInfo info)
		{
			if (pView && pView.isMine)
			{	
				return;
			}
			detector = info.detector;
			isDetected = info.isDetected;

			detectTime_forLockOn = info.detector.detectTime_forLockOn - 0.1f;
			StopCoroutine("IEnum_updateIndicator");
			StartCoroutine("IEnum_updateIndicator");
		}

		/// <summary>
		/// The detector is stored even for an object owned here; only the detection flag and the
		/// timer reset are skipped.
		/// </summary>
		public void SetDetectInfo (DetectionInfo info)
		{
			detector = info.detector;
			if (pView && pView.isMine)
			{	
				return;
			}
			isDetected = info.isDetected;
			detectedTime = 0;
		}

		public void Disable()
		{
			if(ins_indicator)
			{
				ins_indicator.SetActive(false);
			}
			StopCoroutine("IEnum_updateIndicator");

			detectedTime = 0;

			isDetected = false;
			isLockedOn = false;
			isOnLockOn = false;
		}

		/// <summary>
		/// Does nothing until the indicator has been built. Each call restarts a 1.5 s fade of the
		/// bar from opaque.
		/// </summary>
		public void ShowHpSlider(float hpRatio)
		{
			if(!slider_hp)
			{
				return;
			}
			
			LeanTween.cancel(slider_hp.gameObject);
			LeanTween.value(slider_hp.gameObject, (t) => {slider_hp.alpha = t;}, 1f, 0f, 1.5f);
				
			slider_hp.value = hpRatio;
		}

		IEnumerator IEnum_aniForLockedOn()
		{
			ui.PlayAudio_lockOn();

			isOnLockOn = true;
			detectedTime = 0;

			float t = 0f;

			// t grows by four fixed steps' worth per step, so the scale curve plays over about
			// 0.25 s, starting from 2.5 times size.
			uiTex_indicator.transform.localScale = Vector3.one * 2.5f;
			
			while(t < 1)
			{
				yield return new WaitForFixedUpdate();
				t += Time.fixedDeltaTime * 4;

				uiTex_indicator.transform.localScale = Vector3.one * curve_forLockedOnIndicatorAni.Evaluate(t);
			}
			
			// The object joins lockedOnObjs only once the animation ends.
			detector.lockedOnObjs.Add(this);
		}

		IEnumerator IEnum_lbDist()
		{
			WaitForSeconds wait = new WaitForSeconds(0.2f);

			while(ins_indicator && detector)
			{
				float dist =  Vector3.Distance(transform.position, detector.transform.position);
				// Refreshed every 0.2 s as a whole number; stops when the indicator or the
				// detector is gone.
				lb_dist.text =	dist.ToString("0");
				yield return wait;
			}
		}
		
		IEnumerator IEnum_updateIndicator()
		{		
			// Layer 8 is drawn blue and layer 9 red; other layers keep the inspector color.
			if(gameObject.layer == 8)
			{
				texColor = Color.blue;
			}
			if(gameObject.layer == 9)
			{
				texColor = Color.red;
			}

			// Enemy means a detector on layer 24 seeing layer 9, or one on layer 25 seeing layer
			// 8. Only enemies can be locked on.
			bool isEnemy = (detector.gameObject.layer == 24 && gameObject.layer == 9 || detector.gameObject.layer == 25 && gameObject.layer == 8) ? true : false;
			
			detectedTime = 0;

			if(!ins_indicator)
			{
				// Screen pixels per UI unit: a 1920-wide screen over a 1280 target gives 1.5 on x.
				resolutionRatio = new Vector2(Screen.width / App.ins.targetResolution.x , Screen.height / App.ins.targetResolution.y);
				root_indicators = GameObject.Find("Panel_indicators").transform;
				ins_indicator = Instantiate(p_indicator) as GameObject;
				ins_indicator.name = gameObject.name;
				ins_indicator.transform.parent = root_indicators;
				ins_indicator.transform.localScale = Vector3.one;
				uiTex_indicator = ins_indicator.GetComponentInChildren<UITexture>();
				uiTex_indicator.color = texColor;

				lb_dist = ins_indicator.transform.FindChild("lb_dist").GetComponent<UILabel>();
				lb_name = ins_indicator.transform.FindChild("lb_name").GetComponent<UILabel>();

				lb_dist.color = texColor;
				slider_hp = ins_indicator.transform.FindChild("slide_hp").GetComponent<UISlider>();
				slider_hp.alpha = 0;

				if(pView)
				{
					lb_name.color = texColor;
					lb_name.text = pView.owner.name;	
				}
				else
				{
					Unit unit = GetComponentInChildren<Unit>();
					if(unit)
					{
						lb_name.color = texColor;

						if(unit.lv == 0)
						{
							lb_name.text = unit.unitName;
						}
						else
						{
							lb_name.text = "<Lv." + unit.lv + "> " + unit.unitName;
						}

					}
					else
					{
						lb_name.enabled = false;
					}
				}
			}
			else if(!ins_indicator.activeSelf)
			{
				ins_indicator.SetActive(true);
			}
			StopCoroutine("IEnum_lbDist");
			StartCoroutine("IEnum_lbDist");

			WaitForFixedUpdate wait = new WaitForFixedUpdate();

			float spinTime = 0;

			while(detector)
			{
				yield return wait;

				// Detected time accrues only while every lock-on condition holds; reaching the
				// threshold sets isLockedOn on the next step.
				if(isDetected && canLockOn && !isLockedOn && isEnemy && detector.isForAttack)
				{
					if(detectedTime < detectTime_forLockOn)
					{
						detectedTime += Time.fixedDeltaTime;
					}
					else
					{
						isLockedOn = true;
					}
				}
			
				spinTime += Time.fixedDeltaTime;

				Vector3 screenPos = Camera.main.WorldToScreenPoint(indicatorTargetRoot.position);

				// In front of the camera and inside the screen, the indicator sits at the target's
				// offset from screen center, scaled to UI units.
				if(screenPos.z > 0 && screenPos.x > 0 && screenPos.x < Screen.width && screenPos.y > 0 && screenPos.y < Screen.height)
				{
					if(screenPos.z >= 0)
					{				
						ins_indicator.transform.localPosition =  new Vector3((screenPos.x - Screen.width * 0.5f ) / resolutionRatio.x, (screenPos.y - Screen.height * 0.5f) / resolutionRatio.y, 0);

						if(canLockOn && isEnemy)
						{
							if(isLockedOn)
							{
								// isOnLockOn is set by the animation itself, so the animation
								// starts once per lock-on.
								if(!isOnLockOn)
								{
									StopCoroutine("IEnum_aniForLockedOn");
									StartCoroutine("IEnum_aniForLockedOn");
								}

								uiTex_indicator.mainTexture = tex_lockedOn;
								uiTex_indicator.transform.localRotation = Quaternion.Euler(0, 0, 0);
							}
							else
							{
								// The spin restarts when the target is no longer detected and the
								// indicator's rotation is within 5 degrees of upright. It turns at
								// 400 degrees per second, and only for attack detectors.
								if(!isDetected && Quaternion.Angle(ins_indicator.transform.localRotation, Quaternion.identity) <= 5)
								{
									spinTime = 0;
								}

								if(detector.isForAttack)
								{
									uiTex_indicator.transform.localRotation = Quaternion.Euler(0, 0, spinTime * 400);
								}

								uiTex_indicator.mainTexture = tex_enemy;
							}
						}
						else
						{
							uiTex_indicator.transform.localRotation = Quaternion.Euler(0, 0, 0);
							if(isEnemy)
							{
								uiTex_indicator.mainTexture = tex_enemy;
							}
							else
							{
								uiTex_indicator.mainTexture = tex_neutral;
							}
						}
					}
				}
				else
				{
					uiTex_indicator.mainTexture = tex_arrow;

					// Behind the camera the projected point is mirrored, so the arrow still points
					// toward the target's side.
					if(screenPos.z < 0)
					{
						screenPos *= -1;
					}

					Vector3 screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;
					
					screenPos -= screenCenter;
					float angle = Mathf.Atan2(screenPos.y, screenPos.x);
					// The angle is taken from screen center and turned by 90 degrees, so cos runs
					// along the vertical and sin along the horizontal.
					angle -= 90 * Mathf.Deg2Rad;
					
					float cos = Mathf.Cos(angle);
					float sin = -Mathf.Sin(angle);
					
					screenPos = screenCenter + new Vector3(sin * 150, cos * 150 , 0);
					
					float m = cos / sin;
					
					Vector3 screenBounds = screenCenter * 0.6f;

					// The arrow goes on the top or bottom edge of a box 60% of the half-screen, or
					// on a side edge if that overshoots. On a 1280×720 screen, a target at (+100,
					// +100) from center gives angle -45°, m = 1, and lands at (216, 216) on the
					// top edge.
					if(cos > 0)
					{
						screenPos = new Vector3(screenBounds.y / m, screenBounds.y, 0);
					}
					else
					{
						screenPos = new Vector3(-screenBounds.y / m, -screenBounds.y, 0);
					}
					
					if(screenPos.x > screenBounds.x)
					{
						screenPos = new Vector3(screenBounds.x, screenBounds.x * m, 0);
					}
					else if(screenPos.x < -screenBounds.x)
					{
						screenPos = new Vector3(-screenBounds.x, -screenBounds.x * m, 0);
					}
					
					screenPos += screenCenter;
					
					ins_indicator.transform.localPosition = new Vector3(screenPos.x / resolutionRatio.x , screenPos.y / resolutionRatio.y , 0) - new Vector3(640, 360, 0);
					uiTex_indicator.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
				}
			}

			// Reached once the detector is gone. The indicator is hidden, not destroyed, so a
			// later InitDetectable reactivates it.
			ins_indicator.SetActive(false);			
		}

		void OnDestroy()
		{
			if(detector)
			{
				// Drops this object from the detector's lists before the indicator is destroyed
				// and each event caster is told.
				detector.detectedObjs.Remove(gameObject);
				detector.lockedOnObjs.Remove(this);
			}

			if(ins_indicator)
			{
				Destroy(ins_indicator);
			}

			foreach (EventCaster_onDestroyed eventCaster in eventCasters) 
			{
				eventCaster.OnDestroyDetectabe(this);
			}
		}
	}
}
