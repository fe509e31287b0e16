/*
 * Drives a chase camera: this transform trails the ship, while the child Camera shakes, rolls,
 * zooms and slides clear of geometry. Reset, UpdateCam and WarpOut each stop every running
 * coroutine and start their own, so one motion routine owns the rig at a time. Input comes from a
 * scene Joystic, and boost and acceleration come from the parent JSpaceshipMovement.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

namespace Cynotia
{
	public class SpaceshipCam : BaseBehavior {	
		public Vector3 offset;
		Vector3 smoothPosition;
		
		Camera cam;
		MotionBlur blur;
		Joystic joystic;
		JSpaceshipMovement movement;
		
		public AnimationCurve curve_forSpawn;
		Vector2 lookLerp;
		
		public ParticleSystem ptc_warp;
		public ParticleSystem ptc_dashEffect;
		
		public LayerMask layerMask;
		
		Vector3 camShakePos;
		RaycastHit hit;
		
		float additionalShakeAmount;
		float shakeAmount;
		
		protected override void Awake() {
			cam = GetComponentInChildren<Camera>();
			blur = GetComponentInChildren<MotionBlur>();
			joystic = FindObjectOfType<Joystic>();
			movement = GetComponentInParent<JSpaceshipMovement>();
		}
		
		public void Reset() {
			// Coroutines cannot start on an inactive object, so the reset is skipped while the
			// ship's root is inactive.
			if(!transform.root.gameObject.activeSelf) return;
			
			StopAllCoroutines();
			StartCoroutine("IEnum_reset");
		}
		
		IEnumerator IEnum_reset() {
			float t = 0;
			while(t < 1) {
				yield return new WaitForFixedUpdate();
				t += Time.fixedDeltaTime;
				// The lerp factor is the elapsed time, so the pull tightens over about one second
				// before the final snap. A zoomVal of 0.5 targets (0,4,-18.5).
				transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.Lerp(new Vector3(0,4,-25), new Vector3(0,4,-12), joystic.zoomVal), t);
				cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, Vector3.zero, t);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.identity, t);
			}
			transform.localPosition = Vector3.Lerp(new Vector3(0,4,-25), new Vector3(0,4,-12), joystic.zoomVal);
			cam.transform.localPosition = Vector3.zero;
			cam.transform.localRotation = Quaternion.identity;		
			
			lookLerp = Vector2.zero;
		}
		
		public void UpdateCam() {
			StopAllCoroutines();
			StartCoroutine("IEnum_updateCam");
		}
		
		IEnumerator IEnum_updateCam() {
			JSpaceshipMovement movement = GetComponentInParent<JSpaceshipMovement>();			
			
			camShakePos = Vector3.zero;
			float t = 0;
			while(true) {
				yield return new WaitForFixedUpdate();
				
				// zoomVal 0 keeps full steering sway, while 1 keeps 40%.
				float posDamp = Mathf.Lerp(1 ,0.4f, joystic.zoomVal);
				lookLerp = Vector2.Lerp(lookLerp, joystic.look * 20, Time.fixedDeltaTime * 2);
				transform.localPosition = Vector3.Lerp(transform.localPosition, offset + new Vector3(joystic.move.x * -0.1f + lookLerp.x * 2.5f, joystic.move.y * -0.07f + lookLerp.y * 2.5f, 0) * posDamp, 0.03f);
				t += Time.fixedDeltaTime;
				// t is never reset, so after the first 0.1 s a new random shake direction is drawn
				// every physics step.
				if(t > 0.1f) {
					camShakePos = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f));
				}
				
				
				if(movement.isOnBoost) {
					// With boost, zoomVal 0.5 gives 72, clamped up to 80, and zoomVal 1 gives 102,
					// clamped to 100. Without boost the range is 60 to 80.
					cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, Mathf.Clamp(60 + (joystic.zoomVal - 0.3f) * 60,80,100), Time.fixedDeltaTime * 1f);
					offset = Vector3.Lerp(offset, new Vector3(0,3,-10), joystic.zoomVal);
					shakeAmount = movement.accelVal * 13f + additionalShakeAmount;
				}
				else {
					cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, Mathf.Clamp(60 + (joystic.zoomVal - 0.3f) * 30,60,80), Time.fixedDeltaTime * 1f);
					offset = Vector3.Lerp(new Vector3(0,4,-25), new Vector3(0,4,-12), joystic.zoomVal);
					shakeAmount = movement.accelVal * 10f + additionalShakeAmount;
				}
				// On a hit within 15 units between ship and rig, the camera eases to one unit in
				// front of the hit point; otherwise it eases back to the rig.
				if(Physics.Raycast(movement.transform.position, transform.position - movement.transform.position, out hit, 15, layerMask)) {
					cam.transform.position = Vector3.Lerp(cam.transform.position, hit.point + cam.transform.forward * 1, Time.fixedDeltaTime * 3);
				}
				else {
					cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, Vector3.zero, Time.fixedDeltaTime * 1.5f);
				}
				// Roll uses the movement's lookLerp, not this class's field.
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(camShakePos * shakeAmount) * Quaternion.Euler(0, 0, movement.lookLerp.x * 5), Time.fixedDeltaTime * 2);
			}
		}
		
		public void OnDmgApplied(float dmg, bool isOnShield) {
			// Cancelling first makes each hit restart the extra shake at 120, falling to 0 over
			// 0.8 s. The follow loop adds it to shakeAmount.
			LeanTween.cancel(gameObject);
			LeanTween.value(gameObject, (float t)=> {
				additionalShakeAmount = t;
			}, 120,0,0.8f);
		}
		
		IEnumerator IEnum_warpIn() {
			cam.fieldOfView = 179;
			Vector3 camShakePos = Vector3.zero;
			// Holds a 179-degree view for 6 s. After that t grows at half speed, so the fly-in
			// takes about 2 s.
			yield return new WaitForSeconds(6f);
			float t = 0;
			while(t < 1) {
				yield return new WaitForFixedUpdate();
				
				float posDamp = Mathf.Lerp(1, 0.4f, joystic.zoomVal);
				lookLerp = Vector2.Lerp(lookLerp, joystic.look * 25, Time.fixedDeltaTime * 3);
				transform.localPosition = Vector3.Lerp(transform.localPosition, offset + new Vector3(joystic.move.x * -0.1f + lookLerp.x * 3, joystic.move.y * -0.07f + lookLerp.y * 0.7f, 0) * posDamp, 0.03f);
				t +=  Time.fixedDeltaTime * 0.5f;
				
				cam.fieldOfView = curve_forSpawn.Evaluate(t);
			
				if(t > 0.1f) {
					camShakePos = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f));
				}
				// Shake only starts above zoomVal 0.4 and reaches its cap of 5 at 0.9.
				shakeAmount = Mathf.Clamp((joystic.zoomVal - 0.4f) * 10f, 0, 5f);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(camShakePos * shakeAmount), Time.fixedDeltaTime * 5);
				
				offset = Vector3.Lerp(new Vector3(0,7,0), Vector3.Lerp(new Vector3(0,4,-25), new Vector3(0,6,-10), joystic.zoomVal), t);
				// Warp particles thin from 500 to 0 and speed up from -100 to -1000 as t nears 1.
				ptc_warp.emissionRate = Mathf.Lerp(500, 0, t);
				ptc_warp.startSpeed = Mathf.Lerp(-100, -1000, t);
			}
			ptc_warp.gameObject.SetActive(false);
		}
		
		public AnimationCurve curve_forWarpOut;
		public void WarpOut() {
			StopAllCoroutines();
			StartCoroutine("IEnum_warpOut");
		}
		IEnumerator IEnum_warpOut() {
			float t = 0;
			Vector3 camShakePos = Vector3.zero;
			
			Vector3 initPos = transform.localPosition;
			float initShakeAmount = shakeAmount;
			while(t < 1) {
				yield return new WaitForFixedUpdate();
				
				// The pull-in lasts about 3.3 s, shaped by curve_forWarpOut.
				t += Time.fixedDeltaTime * 0.3f;
				float f = curve_forWarpOut.Evaluate(t);
				transform.localPosition = Vector3.Lerp(initPos, new Vector3(0,4,-2), f);
				
				camShakePos = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f));
				shakeAmount = Mathf.Lerp(initShakeAmount, 1, f);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(camShakePos * shakeAmount), Time.fixedDeltaTime * 5);
			}
			
			print("cam detach!");
			// Velocity is read before unparenting. The detached rig then coasts on it, with speed
			// and shake both decaying toward zero, and this loop never ends.
			Vector3 vel = transform.root.rigidbody.velocity;
			transform.parent = null;
			while(true) {
				yield return new WaitForFixedUpdate();
				
				vel = Vector3.Lerp(vel, Vector3.zero, Time.fixedDeltaTime * 2);
				transform.position += vel * Time.fixedDeltaTime;
				camShakePos = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f));
				shakeAmount = Mathf.Lerp(shakeAmount, 0, Time.fixedDeltaTime);
				cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(camShakePos * shakeAmount), Time.fixedDeltaTime * 5);
			}
		}
	}
}
