/*
 * Base class for the weapons. Init records the inspector values of pow, shotInterval and shotCount
 * once, subclasses rescale from them in UpdateStat, and the fire hooks do nothing here.
 */
using UnityEngine;

namespace Cynotia
{
	public class Weapon : Equipment {
		public AudioClip audio_onFire;
		
		public float pow;
		[HideInInspector]
		public int initShotCount;
		
		public float shotInterval;
		public int shotCount;
		
		protected float initPow, initShotInterval;
		bool isInitiated = false;
		
		public override void Init (S s)
		{
			base.Init (s);
			// The guard keeps repeated Init calls from recording already-scaled stats as bases.
			if(isInitiated) return;
			
			isInitiated = true;
			initPow = pow;
			initShotInterval = shotInterval;
			initShotCount = shotCount;
			audio.clip = audio_onFire;
		}
		
		public override void UpdateStat (S s)
		{
			base.UpdateStat(s);
		}
		
		public override string GetDescription ()
		{
			return "Dps";
		}
		
		public virtual void StartFire() {
		}
		
		public virtual void OnRpc_startFire() {
		}
		
		public virtual void StopFire() {
		}
		
		public virtual void OnRpc_endFire() {
		}
		
		public virtual void OnRpc_fireGuidedShot(Vector3 spawnPos, Quaternion spawnRot, int targetPViewId) {
		}
	}
}
