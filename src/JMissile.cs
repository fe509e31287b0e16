/*
 * Pooled projectile: Init picks the collision mask and the trail and flare colour from the
 * shooter's layer, then starts a flight coroutine and a timer that returns the object to the pool
 * after life seconds. Each fixed step the flight moves forward by speed, may steer toward target,
 * and raycasts the segment covered. A hit spawns an effect, sends ApplyDmg, pushes any rigidbody,
 * and schedules a return to the pool 3 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JMissile : MonoBehaviour {
	public enum Type {
		Straight,
		Guided
	}
	
	public Transform target;
	
	public float guideStartDelay = 0.3f;
	public float closestDist_onGuide = 10f;
	public float followDamp = 0.03f;
	public LayerMask layerMask;
	public TrailRenderer trail_blue, trail_red;
	public LensFlare flare_blue, flare_red;
	
	Vector3 velocity, newPos, oldPos;
	
	public int speed = 500;
	public float life = 10f;
	public float power = 20f;
	public int impactForce = 10;
	PhotonView pViewShooter;
	float followDampLerped;
	public AudioClip audio_onFire;
	LayerMask initLayerMask;
	public GameObject p_hitEffect;

	void Awake () {
		// Kept so each Init ORs its extra layers onto the inspector mask rather than onto the
		// previous flight's mask.
		initLayerMask = layerMask;
	}

	public void Init (PhotonView pViewShooter, float power, Transform target) {
		this.pViewShooter = pViewShooter;
		this.power = power;
		this.target = target;
	
		if (pViewShooter.gameObject.layer == 8) {
			layerMask = initLayerMask | (1 << 9) | (1 << 21);
			
			trail_red.enabled = false;
			trail_blue.enabled = true;
			
			flare_red.enabled = false;
			flare_blue.enabled = true;
		} else {
			layerMask = initLayerMask | (1 << 8) | (1 << 20);
			
			trail_red.enabled = true;
			trail_blue.enabled = false;
			
			flare_red.enabled = true;
			flare_blue.enabled = false;
		}
		
		newPos = transform.position;
		oldPos = newPos;
		
		velocity = speed * transform.forward;

		// On a reused pooled missile, the previous flight and its return timer stop before the new
		// ones start.
		StopAllCoroutines();
		StartCoroutine("IEnum_update");
		
		StartCoroutine("IEnum_returnToPool", life);
	}

	IEnumerator IEnum_returnToPool (float delay) {
		yield return new WaitForSeconds(delay);
		PoolManager.ins.ReturnObjToPool(gameObject);
	}

	IEnumerator IEnum_update () {
		audio.pitch = Random.Range(0.6f, 1f);
		audio.PlayOneShot(audio_onFire);
		
		newPos = transform.position;
		
		float t = 0f;
		followDampLerped = 0f;
		
		while (true) {
			t += Time.fixedDeltaTime;
			
			// Turn rate eases toward followDamp, starting from 0 each flight, so homing builds up
			// gradually.
			followDampLerped = Mathf.Lerp(followDampLerped, followDamp, Time.fixedDeltaTime*0.6f);
			
			if (target) { if (t > guideStartDelay) {
				// Within the first 3 s it always steers; from 3 to 10 s it steers only while the
				// target is more than closestDist_onGuide ahead along the missile's own z; past 20
				// s the flight ends without a hit.
				if (t < 3) {
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position-transform.position), followDampLerped);
				} else {
					if (t < 10) { if (transform.InverseTransformPoint(target.position).z > closestDist_onGuide) {
						transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position-transform.position), followDampLerped);
					}}
					
					if (t > 20) break;
				}
				
			}}
			
			newPos += (transform.forward * speed * Time.fixedDeltaTime);
			
			Vector3 direction = newPos - oldPos;
        	float distance = direction.magnitude;
			
			RaycastHit hit;

			// Casting from the last position across the whole step catches hits a fast missile
			// would pass over; e.g. speed 500 at a 0.02 s fixed step covers 10 units per step.
			if (Physics.Raycast(oldPos, direction, out hit, distance, layerMask)) {
				newPos = hit.point;
				
				PoolManager.ins.GetObjectFromPool(p_hitEffect, hit.point, Quaternion.identity);
				
				// With a shooter view, only the client whose player owns that view sends damage;
				// without one, damage goes out with no owner.
				if (pViewShooter) {
					if(pViewShooter.owner == PhotonNetwork.player) hit.transform.SendMessage("ApplyDmg", new J.DamageInfo(pViewShooter.owner, power, transform.forward), SendMessageOptions.DontRequireReceiver);
				} else {
					hit.transform.SendMessage("ApplyDmg", new J.DamageInfo(transform.forward, power), SendMessageOptions.DontRequireReceiver);
				}
				
				if (hit.rigidbody) hit.rigidbody.AddForce(transform.forward * impactForce, ForceMode.Impulse);
				
				break;
			}
			
			oldPos = newPos;
			transform.position = newPos; 
			
			
			yield return new WaitForFixedUpdate();
		}

		StartCoroutine("IEnum_returnToPool", 3f);
		
	}
}
