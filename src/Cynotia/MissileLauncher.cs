/*
 * Fires guided missiles in two modes, started by StartFire and halted by StopFire. Auto mode loops
 * a fan of missiles at the first detected object every autoFireInteval. Manual mode runs one
 * volley across the detector's locked-on targets and spends shotCount as capacity. Manual missiles
 * go through OnRpc_fireGuidedShot on every client when both launcher and target have a PhotonView;
 * otherwise they come from the pool locally.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

namespace Cynotia
{
	public class MissileLauncher : Weapon {
		public J.Detector detector;
		public GameObject p_missile;
	
		public Transform fireRoot;
	
		public bool isAutoFire = true;
		[InspectorShowIf("isAutoFire")]
		public float autoFireInteval = 5f;
		
		public int missilePerOneEnemy = 3;
		public int maxCountPerOneShot_missile = 12;
		public float spreadAngle = 60;
		
		public float detectTime_forLockOn = 3;
		
		GameUiManager um;
		PhotonView pView;
		
		public override void Init (Equipment.S s)
		{
			base.Init (s);
			um = FindObjectOfType<GameUiManager>();
			pView = GetComponentInParent<PhotonView>();
			UpdateStat(s);
		}
		
		public override void UpdateStat (Equipment.S s)
		{
			base.UpdateStat (s);
			// Level 1 gives the base values; for example, s.lv 3 adds 0.4 to pow and 2 missiles of
			// capacity.
			pow = initPow + ((s.lv-1) * 0.2f);
			shotCount = initShotCount + ((s.lv-1) * 1);
		}
		
		public override string GetDescription()
		{
			string desc = string.Empty;
			desc += JLang.Get("Power : ","파워 : ") + pow.ToString("0.0");
			desc += "\n" + JLang.Get("Shot a Round : ","샷당 미사일 : ") + maxCountPerOneShot_missile.ToString("N0");
			desc += "\n" + JLang.Get("Capacity : ", "적재량 : ") + shotCount.ToString("N0");
			
			return desc;
		}
		
		public override void StartFire() {
			// Each branch stops its coroutine by name before restarting it, so a repeated
			// StartFire never runs two volleys at once. Manual fire starts only with at least one
			// lock and some capacity left.
			if(isAutoFire) {
				StopCoroutine("IEnum_autoFire");
				StartCoroutine("IEnum_autoFire");
			}
			else {
				int enemies = detector.lockedOnObjs.Count;
				if(enemies > 0 && shotCount > 0) {
					StopCoroutine("IEnum_manualFire");
					StartCoroutine("IEnum_manualFire", enemies);
				}
			}
		}
		
		public override void StopFire() {
			StopCoroutine("IEnum_autoFire");
			StopCoroutine("IEnum_manualFire");
		}
	
		IEnumerator IEnum_manualFire(int lockedOnEnemies) {
			int leftMissiles = maxCountPerOneShot_missile;
			// Missiles are split evenly over the locks, rounding up. For example, 12 missiles over
			// 5 locks gives 3 each, 120 degrees apart, so the volley ends after the fourth target
			// and the fifth stays locked.
			int missilePerOneEnemy = Mathf.Min(Mathf.CeilToInt((float)maxCountPerOneShot_missile / lockedOnEnemies), leftMissiles);
			float angleBetweenMissiles = 360f / missilePerOneEnemy;
			
			detector.detectTime_forLockOn = this.detectTime_forLockOn;
			bool isDone = false;
			while(!isDone && detector.lockedOnObjs.Count > 0) {
				J.Detectable detectedObj = detector.lockedOnObjs[0];
				// The target leaves the lock list and has both lock flags cleared before any
				// missile flies at it.
				detector.lockedOnObjs.Remove(detectedObj);
				detectedObj.isLockedOn = false;
				detectedObj.isOnLockOn = false;
	
				Quaternion initLocalRot = Quaternion.AngleAxis(spreadAngle, Vector3.right);
				for(int i = 0; i < missilePerOneEnemy; i++) {
					// Tilts the launch direction spreadAngle off the fire axis, then turns that
					// tilt i steps around the axis, fanning the missiles into a cone.
					fireRoot.localRotation = Quaternion.Euler(0, 0, angleBetweenMissiles * i) * initLocalRot;
					if(pView && detectedObj.pView) {
						pView.RPC("Rpc_fireGuidedShot", PhotonTargets.All, gameObject.name, fireRoot.position, fireRoot.rotation, detectedObj.pView.viewID);
					}
					else {
						GameObject missile = PoolManager.ins.GetObjectFromPool(p_missile, fireRoot.position, fireRoot.rotation);
						
						if(detectedObj) {
							missile.GetComponent<JMissile>().Init(pView, pow, detectedObj.GetComponentInChildren<J.Detectable>().indicatorTargetRoot);	
						}	
						else {
							missile.GetComponent<JMissile>().Init(pView, pow, null);
						}
					}
					shotCount--;
					leftMissiles--;
					
					// No wait follows the last missile of the volley.
					if(shotCount <= 0 || leftMissiles <= 0) {
						isDone = true;
						break;
					}
					else {
						yield return new WaitForSeconds(shotInterval);
					}
				}
			}		
			
			yield return null;
		}
		
		IEnumerator IEnum_autoFire() {
			// This uses the field missilePerOneEnemy, and leftMissiles only ends a burst early
			// when maxCountPerOneShot_missile is smaller. Auto fire does not draw on shotCount.
			float angleBetweenMissiles = 360f / missilePerOneEnemy;
	
			while(true) {
				int leftMissiles = maxCountPerOneShot_missile;
				Quaternion initLocalRot = Quaternion.AngleAxis(spreadAngle, Vector3.right);
				
				for(int i = 0; i < missilePerOneEnemy; i++) {
					if(detector.detectedObjs.Count > 0) {
						fireRoot.localRotation = Quaternion.Euler(0, 0, angleBetweenMissiles * i) * initLocalRot;
						GameObject missile = PoolManager.ins.GetObjectFromPool(p_missile, fireRoot.position, fireRoot.rotation);
						missile.GetComponent<JMissile>().Init(pView, pow, detector.detectedObjs[0].GetComponentInChildren<J.Detectable>().indicatorTargetRoot);	
						leftMissiles--;
						if(leftMissiles <= 0) {
							break;
						}
					}
					else {
						break;
					}
					yield return new WaitForSeconds(0.3f);
				}
				yield return new WaitForSeconds(autoFireInteval);
			}
		}
		
		/// <summary>
		/// Runs on every client. The target is resolved from its view id; a target gone by then
		/// leaves the missile flying straight.
		/// </summary>
		public override void OnRpc_fireGuidedShot(Vector3 spawnPos, Quaternion spawnRot, int targetViewId) {
			GameObject missile = PoolManager.ins.GetObjectFromPool(p_missile, spawnPos, spawnRot);
			PhotonView target = PhotonView.Find(targetViewId);
			missile.GetComponent<JMissile>().Init(pView, pow, target ? target.GetComponentInChildren<J.Detectable>().indicatorTargetRoot : null);
			
			audio.Play();
		}
	}
}
