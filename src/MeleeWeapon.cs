/*
 * Turns a body part into a melee hitbox. On Start, if it has no collider, it adds a capsule and a
 * kinematic rigidbody through Init. In team deathmatch inside a room it reads the owner's team,
 * and it takes layer 23 for an enemy character or 22 otherwise. Each frame the collider is on only
 * while the animation controller's active melee part equals partName.
 */
using UnityEngine;

public class MeleeWeapon : MonoBehaviour {

    public GameObject p_sparkMeleeAttack;

	public float radius;
	public float height;
	public float power;


	JCharacter character;
	TpsAniControl ani;
	public string partName = "handR";
	string teamName = "red";

	void Start()
	{
		character = GetComponentInParent<JCharacter>();
		ani = GetComponentInParent<TpsAniControl>();

		
		if(!collider)
		{
			// Direction 2 lays the capsule along the local Z axis.
			gameObject.AddComponent<CapsuleCollider>().direction = 2;
			Init(partName, radius, height, power);
		}

		if(TpsUser.ins.stage.s1.mode == Cynotia.Stage.ObjectiveOfS1.ModeName.TeamDeathMatch && PhotonNetwork.inRoom)
		{
			teamName = (string)GetComponentInParent<PhotonView>().owner.customProperties["team"];
		}
		if(character.isEnemy)
		{
			gameObject.layer = 23;
		}
		else
		{
			gameObject.layer = 22;
		}
	}

	public void Init(string partName, float radius, float height, float power)
	{
		this.partName = partName;
		
		CapsuleCollider cd = GetComponent<CapsuleCollider>();
		cd.radius	= radius;
		cd.height		= height;
		cd.center			= new Vector3(0, 0, 0.2f);

		this.power = power;


		name = partName;
		gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;

		
	}

	void OnCollisionEnter(Collision col)
	{
		print(col.transform.root.name + "/" + col.collider.name);
	}

	void Update()
	{
		if(ani.activeMeleePart == partName)
			collider.enabled = true;
		else
			collider.enabled = false;
		
	}
}
