using UnityEngine;

/// <summary>
/// Network sync of a shooter character, the counterpart of SpaceShipNetworking. The owner's TpsInput
/// writes move, camForward and aimTargetPos; remote copies replay them through JCharacterMovement
/// and ease toward the owner's position. Also receives the weapon RPCs on the root and hands them to
/// the held weapon.
/// </summary>
public class CharacterNetControl : Photon.MonoBehaviour
{
	[HideInInspector]
	public Vector3 move, camForward, aimTargetPos;

	JCharacterMovement movement;
	TpsWeaponManager weaponManager;

	Vector3 latestCorrectPos;
	Vector3 onUpdatePos;
	float fraction = 1;

	void Awake()
	{
		movement = GetComponent<JCharacterMovement>();
		weaponManager = GetComponent<TpsWeaponManager>();
		latestCorrectPos = transform.position;
		onUpdatePos = transform.position;
		camForward = transform.forward;
	}

	bool isRemote
	{
		get { return PhotonNetwork.connected && !photonView.isMine; }
	}

	// Writes on the owner's client, reads on the others (Serialize does both).
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		Vector3 pos = transform.position;
		stream.Serialize(ref pos);
		stream.Serialize(ref move);
		stream.Serialize(ref camForward);
		stream.Serialize(ref aimTargetPos);
		if (!stream.isWriting)
		{
			latestCorrectPos = pos;
			onUpdatePos = transform.position;
			fraction = 0;
		}
	}

	// The same calls TpsInput.Update makes for the owner.
	void Update()
	{
		if (!isRemote || !weaponManager.weapon)
			return;
		if (weaponManager.weapon.type == (int)ItemInfo.Type.Fist)
			movement.UpdateState_noEquip(move, move, camForward);
		else
			movement.UpdateState(move, transform.position + camForward * 100);
	}

	void FixedUpdate()
	{
		if (!isRemote)
			return;
		fraction += 0.1f;
		rigidbody.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
	}

	#region RPC
	[RPC]
	void Rpc_fire(Vector3 pos, Quaternion rot)
	{
		weaponManager.weapon.OnRpc_fire(pos, rot);
	}

	[RPC]
	void Rpc_throwGrenade(Vector3 pos, Quaternion rot, Vector3 throwDir)
	{
		weaponManager.weapon.OnRpc_throwGrenade(pos, rot, throwDir);
	}

	[RPC]
	void Rpc_meleeAttack(bool isAttackStart)
	{
		weaponManager.weapon.OnRpc_meleeAttack(isAttackStart);
	}

	[RPC]
	void Rpc_reload()
	{
		weaponManager.weapon.OnRpc_reload();
	}
	#endregion
}
