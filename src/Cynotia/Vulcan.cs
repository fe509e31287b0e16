/*
 * Fires a rapid, randomly spread stream of pooled bullets in rounds of shotsPerRound, with muzzle
 * particles, a halo flash and varied sound. With a PhotonView, StartFire and StopFire are
 * broadcast to every client, and each client runs its own copy of the firing coroutine. Without
 * one, they run locally.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

namespace Cynotia
{
	public class Vulcan : Weapon {
		public int shotsPerRound = 30;
		public float spreadAngle;
		
		public J.Detector detector;
		
		public GameObject p_bulletValcan;
		JSpaceshipMovement movement;
		
		public ParticleSystem ptc_vulcanFire;
		
		public GameObject halo_forVulcan;
		
		public Transform root_fire;
		
		public float delayBetweenRound;
	
		PhotonView pView;
		
		Quaternion initLocalRot;
		
		void Start() {
			// Spread is applied relative to this starting rotation, so it never accumulates.
			initLocalRot = root_fire.localRotation;	
		}
		
		public override void Init (Equipment.S s)
		{
			base.Init (s);
			movement = GetComponentInParent<JSpaceshipMovement>();
			pView = GetComponentInParent<PhotonView>();
			if(ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;
			UpdateStat(s);
		}
	
		public override void UpdateStat (Equipment.S s)
		{
			base.UpdateStat (s);
			pow = initPow + ((s.lv-1) * 0.2f);
			// Each level cuts 0.0005 s from the interval, floored at 0.05 s. For example, a 0.1 s
			// base at s.lv 11 gives 0.095.
			shotInterval = Mathf.Max(0.05f, initShotInterval - ((s.lv-1) * 0.0005f));
		}
	
		public override string GetDescription()
		{
			string desc = string.Empty;
			desc += JLang.Get("Power : ","파워 : ") + pow.ToString("0.0");
			// An interval of 0.095 s shows as 632 shots a minute.
			desc += "\n" + JLang.Get("Shot a Min : ","분당연사 : ") + (60/shotInterval).ToString("N0");
			
			return desc;
		}
	
		public override void StartFire() {
			if(pView) {
				pView.RPC("StartFire", PhotonTargets.All, gameObject.name);	
			}
			else {
				OnRpc_startFire();
			}
		}
		
		public override void OnRpc_startFire() {
			StopCoroutine("IEnum_fireVulcan");
			StartCoroutine("IEnum_fireVulcan");
		}
		public override void StopFire() {
			if(pView) {
				pView.RPC("StopFire", PhotonTargets.All, gameObject.name);
			}
			else {
				OnRpc_endFire();
			}
		}
		
		public override void OnRpc_endFire() {
			StopCoroutine("IEnum_fireVulcan");
			if(ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;
				
			if(halo_forVulcan) halo_forVulcan.SetActive(false);
		}
		
		IEnumerator IEnum_fireVulcan() {
			float leftShots = shotsPerRound;
			
			// Only the owning client stops when the detector is empty. Unowned copies and weapons
			// without a view keep firing until stopped from outside.
			while(!pView || !pView.isMine || detector.detectedObjs.Count > 0) {		
				if(ptc_vulcanFire) ptc_vulcanFire.emissionRate = 50;
				
				root_fire.localRotation = initLocalRot * Quaternion.Euler(Random.Range(-spreadAngle,spreadAngle),Random.Range(-spreadAngle,spreadAngle),0);
				
							
				GameObject go = PoolManager.ins.GetObjectFromPool(p_bulletValcan, root_fire.position, root_fire.rotation);
								
				audio.volume = Random.Range(0.7f,1f);
				audio.pitch = Random.Range(0.8f,1f);
				audio.PlayOneShot(audio_onFire);
				
				if(movement) {
					go.GetComponent<Bullet>().Init(pView, pow, movement.speedForward);
				}
				else {
					go.GetComponent<Bullet>().Init(pView, pow);
				}
				
				if(halo_forVulcan) halo_forVulcan.SetActive(true);
				// Each shot takes 0.03 s of halo flash plus shotInterval, and a full round adds
				// delayBetweenRound.
				yield return new WaitForSeconds(0.03f);
				if(halo_forVulcan) halo_forVulcan.SetActive(false);
				
				leftShots--;
				if(leftShots <= 0) {
					leftShots = shotsPerRound;
					yield return new WaitForSeconds(delayBetweenRound);					
				}
				
				yield return new WaitForSeconds(shotInterval);
			}
			
			if(ptc_vulcanFire) ptc_vulcanFire.emissionRate = 0;
			if(halo_forVulcan) halo_forVulcan.SetActive(false);
			// Ending here broadcasts the stop, so other clients end their copies too.
			StopFire();
		}
	}
}
