using UnityEngine;
using System.Collections;
using J;

/// <summary>
/// One ragdoll bone: takes projectile and melee hits for its body part and passes them to the
/// character's JCharacterHealth. Kinematic while the character lives.
/// </summary>
public class DamageReceiver : MonoBehaviour
{
	public string partName;
	public float dmgMultiplier = 1;

	PhotonView pView;
	JCharacterHealth health;

	// One melee swing touching several bones of one character counts once.
	static MeleeWeapon lastMeleeWeapon;
	static JCharacterHealth lastMeleeTarget;
	static float lastMeleeTime;

	public void Init(string partName, float dmgMultiplier, PhotonView pView, bool isAlive, bool isEnemy)
	{
		this.partName = partName;
		this.dmgMultiplier = dmgMultiplier;
		this.pView = pView;
		health = GetComponentInParent<JCharacterHealth>();

		SetLayer(isEnemy);
		// JCharacter.Start may set the team layer (8/9) after this; the part follows a frame later.
		StartCoroutine("IEnum_setLayer", isEnemy);

		if (isAlive) rigidbody.isKinematic = true;
		else ActivateRagdoll();
	}

	// Enemy parts are 21 (hit by layer-8 shooters and friendly melee 22), the others 20.
	void SetLayer(bool isEnemy)
	{
		gameObject.layer = (isEnemy || pView.gameObject.layer == 9) ? 21 : 20;
	}

	IEnumerator IEnum_setLayer(bool isEnemy)
	{
		yield return null;
		SetLayer(isEnemy);
	}

	public void ActivateRagdoll()
	{
		rigidbody.isKinematic = false;
	}

	// Bullet and JMissile: SendMessage("ApplyDmg", DamageInfo). They send from the shooter's own client
	// only (or from every client when there is no shooter), so the attacker is this client's character.
	void ApplyDmg(DamageInfo info)
	{
		if (!health || (info.Shooter == null && PhotonNetwork.connected))
			return;
		foreach (JCharacter c in FindObjectsOfType<JCharacter>())
		{
			if (c.isLocal && !c.isEnemy && (info.Shooter == null || c.photonView.owner == info.Shooter))
			{
				health.ApplyDmg(c.gameObject, info.dmg * dmgMultiplier, partName, info.attackDir);
				return;
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		OnMeleeContact(col.GetComponent<MeleeWeapon>());
	}

	void OnCollisionEnter(Collision col)
	{
		OnMeleeContact(col.collider.GetComponent<MeleeWeapon>());
	}

	void OnMeleeContact(MeleeWeapon weapon)
	{
		if (!weapon || !health || !health.enabled)
			return;
		// Friendly hitboxes (22) strike enemy parts (21); enemy hitboxes (23) strike friendly parts (20).
		int wl = weapon.gameObject.layer;
		if (!(wl == 22 && gameObject.layer == 21 || wl == 23 && gameObject.layer == 20))
			return;
		PhotonView attacker = weapon.GetComponentInParent<PhotonView>();
		if (!attacker || attacker == pView)
			return;
		if (weapon == lastMeleeWeapon && health == lastMeleeTarget && Time.time - lastMeleeTime < 0.5f)
			return;
		lastMeleeWeapon = weapon; lastMeleeTarget = health; lastMeleeTime = Time.time;

		// Only the attacker's client reports the hit, once for everyone.
		if (PhotonNetwork.connected)
		{
			if (attacker.isMine)
				pView.RPC("Rpc_applyMeleeAttack", PhotonTargets.All, attacker.owner, weapon.power, partName, attacker.transform.forward);
		}
		else health.Rpc_applyMeleeAttack(attacker.owner, weapon.power, partName, attacker.transform.forward);
	}
}
