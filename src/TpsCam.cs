/*
 * Drives the local player's camera, and UpdateCam runs only when TpsIkControl.UpdateIks_local
 * calls it after solving IK. Init must be given the character before UpdateCam does anything.
 * UpdateCam alternates between two modes. In over-the-shoulder mode the rig is parented under
 * aimingRoot and the aim point comes from a smoothed raycast. In sight mode the rig is parented to
 * the weapon's camRoot, or to the head bone while reloading. Both modes write aimTargetPos, which
 * TpsInput passes to IK and the network, and both change the joystick's look sensitivity
 * (deltaPosScale).
 */
using UnityEngine;

public class TpsCam : Photon.MonoBehaviour
{
	public Transform aimingRoot;
	public Vector3 aimTargetPos;
	public float lookSpeed = 10;
	/// <summary>
	/// Smoothed 0..1 speed factor used to widen the field of view in shoulder mode.
	/// </summary>
	float t;

	public float positionDampSpeed;
	public LayerMask layerMask;
	public bool isFpsMode;
	Transform head;
	Rigidbody rigid;
	JCharacterFootStep footStep;
	TpsAniControl ani;
	[HideInInspector]
	public Weapon weapon;
	TpsWeaponManager weaponManager;
	float offsetForMoveX;
	Vector2 offsetForLook;
	Joystic joystic;
	Camera cam;
	JCharacter character;
	/// <summary>
	/// Sensitivity captured in Init; shoulder mode lerps back to it as zoom returns to 0.
	/// </summary>
	float initJoysticDeltaPosScale;
	Transform tpsCamRoot;

	void Awake ()
	{
		cam = GetComponentInChildren<Camera>();
		// Awake expects a TpsCamRoot and a Joystic in the scene; with no TpsCamRoot,
		// FindObjectOfType returns null and the .transform access throws.
		tpsCamRoot = FindObjectOfType<TpsCamRoot>().transform;
		joystic = FindObjectOfType<Joystic>();
	}

	public void Init (JCharacter character)
	{
		this.character = character;
		head = character.ikControl.head;
		rigid = character.rigidbody;
		ani = character.aniControl;
		footStep = character.GetComponent<JCharacterFootStep>();
		weaponManager = character.weaponManager;
		initJoysticDeltaPosScale = joystic.deltaPosScale;
	}

	public void UpdateCam ()
	{
		if (!character) return;
		// The frame the weapon is first picked up only stores it and returns, so camera work
		// starts on the next call.
		if (!weapon) {
			weapon = weaponManager.weapon;
			return;
		}
		// Above 0.9 on the zoom bar the camera goes to the weapon-sight view, except for launchers
		// and grenades, which stay over the shoulder at any zoom.
		if (joystic.scrollBar_zoom.value > 0.9f && weapon.type != (int)ItemInfo.Type.Launcher && weapon.type != (int)ItemInfo.Type.Grenade) {
			// Sight mode aims at a fixed point 10 units along the camera root's forward instead of
			// raycasting.
			aimTargetPos = tpsCamRoot.position + tpsCamRoot.forward * 10;
			UpdateCam_fpsMod();
			isFpsMode = true;
		} else {
			// Cast up to 100 units along the view, and smooth the distance over about 0.3 s so the
			// aim point does not jump at edges: with hitDistance 100 and a wall at 5, it eases
			// toward 5. Sight mode reads hitDistance without updating it.
			if (Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 100, layerMask)) {
				hitDistance = Mathf.SmoothDamp(hitDistance, hit.distance, ref currentVelocity, 0.3f);
			} else {
				hitDistance = Mathf.SmoothDamp(hitDistance, 100, ref currentVelocity, 0.3f);
			}
			aimTargetPos = cam.transform.position + cam.transform.forward * hitDistance;
			UpdateCam_tpsMod();
			isFpsMode = false;
		}
	}

	void UpdateCam_tpsMod ()
	{
		// Speed maps 3..12 to 0..1, so 7.5 m/s gives a goal of 0.5, approached at rate 5 per
		// second.
		t = Mathf.Lerp(t, Mathf.InverseLerp(3, 12, rigid.velocity.magnitude), Time.deltaTime * 5);
		if (transform.parent != aimingRoot) {
			transform.parent = aimingRoot;
		}
		// Crouch bar above 0.7 keeps the standing height, 0.3..0.7 lowers the rig 0.4, and below
		// 0.3 lowers it 0.7.
		if (joystic.scrollBar_crouch.value > 0.7f) {
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, Vector3.zero, ref camVelCur, 0.1f);
		} else if (joystic.scrollBar_crouch.value > 0.3f) {
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, new Vector3(0f, -0.4f, 0), ref camVelCur, 0.1f);
		} else {
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, new Vector3(0f, -0.7f, 0), ref camVelCur, 0.1f);
		}
		// Undoes any local rotation left over from sight mode.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(Vector3.zero), Time.deltaTime * 20);

		// Rolls the camera by footstep sideways offset × 500 degrees as walking sway.
		cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, Quaternion.Euler(0f, 0, footStep.pos.x * 500), Time.deltaTime * 3);

		// zoomVal 0 gives FOV 60 standing to 90 at full speed; zoomVal 1 subtracts 40, giving 20
		// to 50.
		float fov = Mathf.Lerp(0f, -40, joystic.zoomVal);
		cam.fieldOfView = Mathf.Lerp(60 + fov, 90 + fov, t);
		joystic.deltaPosScale = Mathf.Lerp(initJoysticDeltaPosScale, 0.3f, joystic.zoomVal);
	}

	/// <summary>
	/// Damping velocities are shared by both modes, so a mode switch carries the current velocity
	/// into the new target.
	/// </summary>
	Vector3 camVelCur;
	Vector3 camRotVelCur;
	float hitDistance;
	RaycastHit hit;
	float currentVelocity;

	void UpdateCam_fpsMod ()
	{
		if (ani.isReloading) {
			//카메라 roatate하는거랑 position위치는 맞춤
			if (transform.parent != head) {
				transform.parent = head;
			}
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, Vector3.zero + new Vector3(-0.3f, 0.1f, 0.1f), ref camVelCur, 0.1f);
			transform.forward = Vector3.SmoothDamp(transform.forward, weapon.mesh.position - transform.position, ref camRotVelCur, 0.15f);
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 40f, Time.deltaTime * 5); 
		} else {

			if (transform.parent != weapon.camRoot) {
				transform.parent = weapon.camRoot;		
			}

			// Points the weapon mesh at the spot hitDistance along fireRoot's forward, using the
			// last shoulder-mode distance.
			weapon.mesh.LookAt(weapon.fireRoot.position + weapon.fireRoot.forward * hitDistance, Vector3.up);
			// Offsets latch the newest input and then decay toward zero at rate 10 per second, so
			// the camera kicks briefly. For example, move.x 40 shifts x by 40 × -0.0005 = -0.02.
			if (Mathf.Abs(joystic.move.x) > 0) {
				offsetForMoveX = Mathf.Max(joystic.move.x, -20);
			}
			if (joystic.look.magnitude > 0) {
				offsetForLook = new Vector2(Mathf.Min(joystic.look.x, 0.2f), Mathf.Max(joystic.look.y, -0.2f));
			}
			offsetForMoveX = Mathf.Lerp(offsetForMoveX, 0, Time.deltaTime * 10);
			offsetForLook = Vector2.Lerp(offsetForLook, Vector2.zero, Time.deltaTime * 10);
			// The footstep offset is subtracted on each axis, moving the camera against the step
			// motion.
			float xPos = offsetForMoveX * -0.0005f + offsetForLook.x * 0.1f - footStep.pos.x;
			float yPos = offsetForLook.y * 0.1f - footStep.pos.y;
			float zPos = 0 - footStep.pos.z;
			// Recoil is added after the damp, so it shows at full strength this frame and is
			// damped out on later frames.
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, new Vector3(xPos, yPos, zPos), ref camVelCur, 0.1f)
				+ weapon.fireRecoil;
			transform.forward = Vector3.SmoothDamp(transform.forward, weapon.mesh.forward, ref camRotVelCur, 0.25f);
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, weapon.fpsModeFov, Time.deltaTime * 5);
			// Sight mode eases look sensitivity toward 0.15.
			joystic.deltaPosScale = Mathf.Lerp(joystic.deltaPosScale, 0.15f, Time.deltaTime * 5);
		}
	}
}
