/*
 * Wraps FinalIK's AimIK, which turns the upper body toward a target, and CCDIK, which pulls the
 * left hand to a target. Both are disabled in Start so their solvers run only when one of the
 * three UpdateIks methods calls them, from TpsInput.LateUpdate. The controlled path also turns the
 * head and then runs TpsCam.UpdateCam, so each frame the camera follows the solved pose.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class TpsIkControl : Photon.MonoBehaviour
{
	[SerializeField] Transform leftHandTarget;

	[HideInInspector]
	public AimIK aimIk;

	public Transform head;
	TpsCam tpsCam;
	CullingChecker cullingChecker;
	TpsWeaponManager weaponManager;

	CCDIK ccdIk;

	void Awake ()
	{
		aimIk = GetComponent <AimIK> ();
		cullingChecker = GetComponentInParent<CullingChecker>();
		weaponManager = GetComponentInParent<TpsWeaponManager>();
		ccdIk = GetComponent<CCDIK>();
	}

	[SerializeField] Vector3 headLookAxis = Vector3.forward;
	float headLookWeight = 0.9f;

	void Start ()
	{
		aimIk.Disable ();
		ccdIk.Disable();
		// Only a controllable character finds the TpsCam; others keep it null, so UpdateIks_local
		// skips the camera.
		if (GetComponentInParent<JCharacter>().canControl) {
			tpsCam = FindObjectOfType<TpsCam>();
		}
		
	}

	public void SetLeftHandTarget (Transform leftHandTarget)
	{
		this.leftHandTarget = leftHandTarget;
		ccdIk.solver.target = leftHandTarget;
	}

	public void UpdateIks_local (Vector3 aimTarget)
	{
		aimIk.solver.IKPosition = aimTarget;
		aimIk.solver.Update ();
		if (leftHandTarget) {
			ccdIk.solver.IKPosition = leftHandTarget.position;
			ccdIk.solver.Update ();
		}
		HeadLookAt (aimTarget);

		if (tpsCam) {
			tpsCam.UpdateCam();
		}
	}

	public void UpdateIks_remote (Vector3 aimTarget)
	{
		// Remote characters are solved only when the culling checker reports them visible and the
		// weapon has an aimTransform.
		if (cullingChecker.isVisible && weaponManager.weapon.aimTransform) {
			aimIk.solver.IKPosition = aimTarget;
			ccdIk.solver.IKPosition = leftHandTarget.position;
			aimIk.solver.Update ();
			ccdIk.solver.Update ();
		}
	}

	public void UpdateIks ()
	{
		aimIk.solver.Update ();
		ccdIk.solver.Update ();
		HeadLookAt (aimIk.solver.target.position);
	}

	void HeadLookAt (Vector3 lookAtTarget)
	{
		// Rotation from the head's current look axis to the target direction; lerping it from
		// identity by 0.9 applies 90% of that turn in world space.
		Quaternion rotation = Quaternion.FromToRotation (head.rotation * headLookAxis, lookAtTarget - head.position);
		head.rotation = Quaternion.Lerp (Quaternion.identity, rotation, headLookWeight) * head.rotation;
	}
}
