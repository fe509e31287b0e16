/*
 * Owns the weapon a character holds and switches between weapons. Start picks the first category
 * (the single-player game's first allowed item, the stage default for the local player, or the
 * owner's "selectedItemCategory" for a remote copy) and calls SelectItem. SelectItem loads the
 * prefab from Resources/items, parents it to a hand root, keeps the old one as lastWeapon and
 * plays the animator transition; the new weapon, a launcher excepted, stays hidden until
 * OnWeaponEquiped, which the first selection calls at once. Later switches come from the
 * ItemSelector event through OnItemSelected, which networked games relay by Rpc_weaponChange.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;
using Hashtable = ExitGames.Client.Photon.Hashtable;
public class TpsWeaponManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Currently held weapon; SelectItem replaces it and moves the old one to lastWeapon.
	/// </summary>
	public Weapon weapon;
	public string weaponName;
	/// <summary>
	/// Parents for right- and left-hand weapons; OnWeaponEquiped also rotates equipmentRootR per
	/// weapon type.
	/// </summary>
	public Transform equipmentRootR;
	public Transform equipmentRootL;

	JCharacter character;
	TpsIkControl ik;
	Animator anim;
	TpsCam cam;
	Joystic joystic;
	UILabel lb_sprintAndDodge;
	TpsHudManager hudManager;
	JCharacterHealth healthManager;
	/// <summary>
	/// Previous weapon, kept until OnWeaponUnEquiped destroys it or IEnum_changeGrenadeToOther
	/// falls back to it.
	/// </summary>
	[HideInInspector]
	public GameObject lastWeapon;
	/// <summary>
	/// False until the first SelectItem, which equips at once without a transition.
	/// </summary>
	bool isFirstWeaponPrepared;
	/// <summary>
	/// Raised at each SelectItem and cleared 0.5 s after OnWeaponEquiped.
	/// </summary>
	[HideInInspector]
	public bool isWeaponChanging;
	public AudioClip audio_weaponChange;
	/// <summary>
	/// Type of the weapon replaced by the last SelectItem; it chooses the draw transition and the
	/// unequip sound delay.
	/// </summary>
	int lastWeaponType;

	void Awake()
	{
		character			= GetComponent<JCharacter>();
		ik					= GetComponentInChildren<TpsIkControl>();
		anim				= GetComponentInChildren<Animator>();
		healthManager		= GetComponent<JCharacterHealth>();
		
	}


	/// <summary>
	/// Unity runs this Start as a coroutine.
	/// </summary>
	IEnumerator Start()
	{
		// Only the locally controlled character takes the scene UI and listens to the item
		// selector; on other copies cam, joystic and hudManager stay null, and the null checks
		// further on depend on that.
		if(character.isLocal && character.canControl)
		{
			cam				= FindObjectOfType<TpsCam>();
			joystic			= FindObjectOfType<Joystic>();
			lb_sprintAndDodge	= joystic.btn_sprint.GetComponentInChildren<UILabel>();
			hudManager			= FindObjectOfType<TpsHudManager>();
			ItemSelector.onItemSelected += OnItemSelected;
		}
		
		// Waits one frame, so the Start methods of other objects from the same frame have run
		// before the choice below.
		yield return null;

		// Fist is used when no case below applies, such as a remote copy outside a room.
		int category = (int)ItemInfo.Type.Fist;
		if(FindObjectOfType<SingleGameManager>())
		{
			category = (int)FindObjectOfType<SingleGameManager>().allowedItems[0].type;
		}
		else if(character.isLocal && character.canControl)
		{
			category = (int)TpsUser.ins.stage.firstSelectedItemType;
			// The local player starts with every equipped item refilled to its maximum.
			for(int i = 0; i < TpsUser.ins.equipedItems.Count; i++) if(TpsUser.ins.equipedItems[i] != null) TpsUser.ins.equipedItems[i].bulletQuantity = TpsUser.ins.equipedItems[i].itemInfo.maxBulletQuatity;
		}
		else if(PhotonNetwork.inRoom)
		{
			// The owner must have published this property as an int, as OnItemSelected and
			// OnDestroy do.
			category = (int)photonView.owner.customProperties["selectedItemCategory"];
		}
		// The idle state for the starting weapon is played on layer 1 without blending; fist keeps
		// the current state.
		anim.SetInteger("WeaponType", category);
		if( category == (int)ItemInfo.Type.Fist)
		{
		}
		else if(category == (int)ItemInfo.Type.Pistol)
		{
			anim.Play("Pistol_Idle", 1);
		}
		else if( category == (int)ItemInfo.Type.MachineGun ||
				 category == (int)ItemInfo.Type.Rifle ||
				 category == (int)ItemInfo.Type.ShotGun ||
				 category == (int)ItemInfo.Type.Launcher)
		{
			anim.Play("Idle_rifle", 1);
		}
		else if( category == (int)ItemInfo.Type.Grenade)
		{
			anim.Play("Rifle_Grenade_Throw_Start", 1);
		}
		else if( category == (int)ItemInfo.Type.Knife)
		{
			anim.Play("Idle_melee", 1);
		}

		// Only equips when that slot holds an item; otherwise no weapon is created. Only the local
		// character's choice is the user's (a remote copy's category is its owner's).
		if(TpsUser.ins.equipedItems[category] != null)
		{
			if(character.isLocal)
				TpsUser.ins.currentEquipIndex = category;
			SelectItem(TpsUser.ins.equipedItems[category].itemInfo.prefabName);
		}
		// A remote copy holds its owner's category even when this user has no item of it.
		else if(!character.isLocal && PhotonNetwork.inRoom)
		{
			// Takes the first item asset of that category, so the category must have one.
			SelectItem(TpsUser.ins.allItems.Find(x => (int)x.category == category).prefabName);
		}
	}
	/// <summary>
	/// Removes this object from the static event; on copies that never subscribed it has no effect.
	/// </summary>
	void OnDestroy()
	{
		ItemSelector.onItemSelected -= OnItemSelected;
		
		// The local character resets the shared selection to the stage default, so the next spawn
		// and other clients start from that category. Another player's copy leaves it alone.
		if(!character.isLocal)
			return;
		int category = (int)TpsUser.ins.stage.firstSelectedItemType;
		TpsUser.ins.currentEquipIndex = category;
		PhotonPlayer player = PhotonNetwork.player;
		Hashtable prop = new Hashtable() {{"selectedItemCategory", category}};
		player.SetCustomProperties(prop);
	}
	void OnItemSelected(int index)
	{
		
		print("OnItemSelected - " + index);
		// An empty, disabled or unequipped slot is ignored.
		if(TpsUser.ins.equipedItems[index] == null || TpsUser.ins.equipedItems[index].isDisabled || !TpsUser.ins.equipedItems[index].isEquiped)
			return;
		// With no grenade left, none is taken.
		if(index == (int)ItemInfo.Type.Grenade && TpsUser.ins.equipedItems[index].bulletQuantity <= 0)
			return;
		// Leaving a held grenade puts it away first: Rpc_changeGrenadeToOther goes back to the last
		// weapon on all clients, then selects the new slot. The grenade slot again keeps it.
		if(weapon && weapon.type == (int)ItemInfo.Type.Grenade && index != (int)ItemInfo.Type.Grenade)
		{
			photonView.RPC("Rpc_changeGrenadeToOther", PhotonTargets.All, index);
			return;
		}
		// ChangeUI runs before the checks below, so reselecting the current slot or using the Etc
		// slot still updates the controls.
		ChangeUI(index);
		
		int beforeIndex = TpsUser.ins.currentEquipIndex;
		// Reselecting the slot already in use changes nothing.
		if(TpsUser.ins.equipedItems[index] != null && !TpsUser.ins.equipedItems[index].isDisabled && TpsUser.ins.currentEquipIndex != index)
		{
			// The Etc slot is used up instead of held: each use heals by at most the item's power
			// and only up to initHp, e.g. power 50 at 70 of 100 hp heals 30; the index is then
			// restored so the held weapon stays.
			if(index == (int)ItemInfo.Type.Etc)
			{
				InvenItemInfo item = TpsUser.ins.equipedItems[index];
				if(item.bulletQuantity > 0)
				{
					if(healthManager.hp < TpsUser.ins.initHp)
					{
						healthManager.UseMedikt(photonView.owner, Mathf.Min(item.itemInfo.power, TpsUser.ins.initHp - healthManager.hp));
						item.bulletQuantity--;
					}
					else
					{
						JUi.instance.PopInGameMessage("Hp is full.", 1f);
					}
					
				}
				else
				{
					JUi.instance.PopInGameMessage("No " + item.itemInfo.itemName, 1f);
				}
				TpsUser.ins.currentEquipIndex = beforeIndex;
			}
			else if(PhotonNetwork.connected)
			{
				// Only the owner publishes the choice; Rpc_weaponChange then runs SelectItem with
				// the same prefab name on every client, this one included.
				if(photonView.isMine)
				{
					TpsUser.ins.currentEquipIndex = index;
					PhotonPlayer player = PhotonNetwork.player;
					Hashtable prop = new Hashtable() {{"selectedItemCategory", index}};
					player.SetCustomProperties(prop);
					photonView.RPC("Rpc_weaponChange", PhotonTargets.All, TpsUser.ins.GetCurrentEquipPrefabName());
				}
			}
			else
			{
				// Offline, the switch is made locally with no RPC.
				TpsUser.ins.currentEquipIndex = index;
				SelectItem(TpsUser.ins.GetCurrentEquipPrefabName());
			}
			
			
		}
	}
	/// <summary>
	/// Launcher and grenade hide the crouch bar and reload button and need joystic, which only the
	/// locally controlled character has; the knife leaves the controls as they are and every other
	/// category restores them.
	/// </summary>
	public void ChangeUI(int itemCategory)
	{
		if(itemCategory == (int)ItemInfo.Type.Launcher)
		{
			joystic.SetActive_crouchScrollBar(false);
			joystic.btn_reload.SetActive(false);
			lb_sprintAndDodge.text = "sprint";
		}
		else if(itemCategory == (int)ItemInfo.Type.Grenade)
		{
			joystic.SetActive_crouchScrollBar(false);
			joystic.btn_reload.SetActive(false);
			lb_sprintAndDodge.text = "dodge";
		}
		else if(itemCategory == (int)ItemInfo.Type.Knife)
		{
		}
		else
		{
			if(joystic)
			{
				joystic.SetActive_crouchScrollBar(true);
				joystic.btn_reload.SetActive(true);
				lb_sprintAndDodge.text = "sprint";
			}
		}
	}
	//weapon change
	[RPC]
	void Rpc_weaponChange(string weaponName)
	{
		
		SelectItem(weaponName);
	}
	[RPC]
	void Rpc_changeGrenadeToOther(int otherItemCateogory)
	{
		// A fallback still running from an earlier selection is stopped so only the newest
		// continues; StopCoroutine by name only stops coroutines that were started by name.
		StopCoroutine("IEnum_changeGrenadeToOther");
		StartCoroutine("IEnum_changeGrenadeToOther", otherItemCateogory);

	}
	/// <summary>
	/// Drops the current weapon and falls back to lastWeapon with a 0.2 s crossfade before retrying
	/// the selection; with no lastWeapon (a copy made while its owner held the grenade) the dropped
	/// one stays the weapon until the selection replaces it.
	/// </summary>
	IEnumerator IEnum_changeGrenadeToOther(int otherItemCateogory)
	{
		Destroy(weapon.gameObject);
		if(lastWeapon)
			weapon = lastWeapon.GetComponent<Weapon>();
		// With no lastWeapon, the grenade is still read here because Destroy takes effect at frame
		// end, and its type falls through to Idle_rifle.
		if(weapon.type == (int)ItemInfo.Type.Fist)
		{
			anim.CrossFade("Idle_melee", 0.2f, 1);
		}
		else if(weapon.type ==(int)ItemInfo.Type.Pistol)
		{
			anim.CrossFade("Pistol_Idle", 0.2f, 1);
		}
		else if(weapon.type == (int)ItemInfo.Type.Knife)
		{
			anim.CrossFade("Idle_melee", 0.2f, 1);
		}
		else
		{
			anim.CrossFade("Idle_rifle", 0.2f, 1);
		}
		// Waits for the 0.2 s blend to finish before the new selection runs, on the owner's client
		// only: it reads this user's items, and the other clients get the owner's Rpc_weaponChange.
		yield return new WaitForSeconds(0.2f);
		if(character.isLocal)
			OnItemSelected(otherItemCateogory);
	}

	//selected item
	public void SelectItem(string weaponPrefabName)
	{
		// Stays raised for the whole switch until IEnum_afterOnWeaponEquiped clears it.
		isWeaponChanging = true;
		// The last equip's timer would clear the flag in the middle of this switch.
		StopCoroutine("IEnum_afterOnWeaponEquiped");
		audio.PlayOneShot(audio_weaponChange, 1.5f);
		if(joystic)
		{
			joystic.SetZoomZero();
		}



		// The old weapon is kept, not destroyed, so OnWeaponUnEquiped or the grenade fallback can
		// still use it; its type chooses the transition below.
		if(weapon)
		{
			
			lastWeapon = weapon.gameObject;
			lastWeaponType = weapon.type;
		}
		
		
		// The prefab must exist under Resources/items and carry a Weapon component.
		GameObject go = Instantiate(Resources.Load("items/" + weaponPrefabName, typeof(GameObject))) as GameObject;
		weapon = go.GetComponent<Weapon>();
		// Left-hand weapons are only parented; right-hand ones also retarget the left-hand and aim
		// IK when the prefab defines those targets. A Both weapon gets no parent, so the pose
		// below is set against the scene root.
		switch(weapon.usingHand)
		{
			case Weapon.UsingHand.Left:
				go.transform.parent = equipmentRootL;
				break;
			case Weapon.UsingHand.Right:
				go.transform.parent = equipmentRootR;
				if(weapon.leftHandTarget)
				{
					ik.SetLeftHandTarget(weapon.leftHandTarget);
				}
				if(weapon.aimTransform)
				{
				ik.aimIk.solver.transform = weapon.aimTransform;
				}
				break;
			case Weapon.UsingHand.Both:
				break;
		}

		// Each prefab stores its own pose relative to the hand root.
		go.transform.localPosition		= weapon.initLocalPos;
		go.transform.localRotation		= weapon.initLocalRot;
		go.transform.localScale			= Vector3.one;


		anim.SetInteger("WeaponType", weapon.type);

		// All but the launcher stay hidden until OnWeaponEquiped shows them; the launcher is
		// visible from the start of the switch.
		if(weapon.type != (int)ItemInfo.Type.Launcher)
		{
			go.SetActive(false);
		}

		// The first weapon skips the transition and is equipped at once.
		if(!isFirstWeaponPrepared)
		{
			isFirstWeaponPrepared = true;
			OnWeaponEquiped();
			return;
		}

		
		// Layer 0 gets the stance for the new type and layer 1 the draw: a 0.1 s blend to the
		// backTo state after a machine gun, rifle, launcher or shotgun, otherwise a 0.01 s blend
		// to the legTo state; rifle to pistol plays backToPistol, fist to pistol plays
		// legToPistol.
		if(weapon.type == (int)ItemInfo.Type.Fist)
		{
			anim.CrossFade("StrafeMelee", 0.1f, 0);

			if( lastWeaponType == (int)ItemInfo.Type.MachineGun ||
				lastWeaponType == (int)ItemInfo.Type.Rifle ||
				lastWeaponType == (int)ItemInfo.Type.Launcher ||
				lastWeaponType == (int)ItemInfo.Type.ShotGun)
			{
				anim.CrossFade("backToMelee", 0.1f, 1);
			}
			else
			{
				anim.CrossFade("legToMelee", 0.01f, 1);
			}

		}
		else if(weapon.type == (int)ItemInfo.Type.Pistol)
		{
			anim.CrossFade("Strafe Rifle", 0.1f, 0);
			if( lastWeaponType == (int)ItemInfo.Type.MachineGun ||
				lastWeaponType == (int)ItemInfo.Type.Rifle ||
				lastWeaponType == (int)ItemInfo.Type.Launcher ||
				lastWeaponType == (int)ItemInfo.Type.ShotGun)
			{
				anim.CrossFade("backToPistol", 0.1f, 1);
			}
			else
			{
				anim.CrossFade("legToPistol", 0.01f, 1);
			}
		}
		else if(weapon.type == (int)ItemInfo.Type.MachineGun || weapon.type == (int)ItemInfo.Type.Rifle || weapon.type == (int)ItemInfo.Type.ShotGun || weapon.type == (int)ItemInfo.Type.Launcher)
		{
			anim.CrossFade("Strafe Rifle", 0.1f, 0);
			if( lastWeaponType == (int)ItemInfo.Type.MachineGun ||
				lastWeaponType == (int)ItemInfo.Type.Rifle ||
				lastWeaponType == (int)ItemInfo.Type.Launcher ||
				lastWeaponType == (int)ItemInfo.Type.ShotGun)
			{
				anim.CrossFade("backToRifle", 0.1f, 1);
			}
			else
			{
				anim.CrossFade("legToRifle", 0.01f, 1);
			}
		}
		else if(weapon.type == (int)ItemInfo.Type.Grenade)
		{
			// A grenade is bound to the camera at once, ahead of OnWeaponEquiped, when this
			// character has a camera.
			if(cam && weapon)
			{
				cam.weapon = weapon;
			}
			
			anim.CrossFade("Strafe Rifle", 0.1f, 0);
			if( lastWeaponType == (int)ItemInfo.Type.MachineGun ||
				lastWeaponType == (int)ItemInfo.Type.Rifle ||
				lastWeaponType == (int)ItemInfo.Type.Launcher ||
				lastWeaponType == (int)ItemInfo.Type.ShotGun)
			{
				anim.CrossFade("Rifle_Grenade_Throw_Start", 0.1f, 1);
			}
			else
			{
				anim.CrossFade("Rifle_Grenade_Throw_Start", 0.1f, 1);
			}
		}
		else if(weapon.type == (int)ItemInfo.Type.Knife)
		{
			anim.CrossFade("StrafeMelee", 0.1f, 0);
			if( lastWeaponType == (int)ItemInfo.Type.MachineGun ||
				lastWeaponType == (int)ItemInfo.Type.Rifle ||
				lastWeaponType == (int)ItemInfo.Type.Launcher ||
				lastWeaponType == (int)ItemInfo.Type.ShotGun)
			{
				anim.CrossFade("backToMelee", 0.1f, 1);
			}
			else
			{
				anim.CrossFade("legToMelee", 0.01f, 1);
			}
		}
		
		
	}
	/// <summary>
	/// Destroys the previous weapon and plays the switch sound, 0.5 s later for a pistol, machine
	/// gun, rifle or shotgun and at once for other types; lastWeaponType is passed in so a later
	/// switch cannot change it.
	/// </summary>
	public void OnWeaponUnEquiped()
	{
		StopCoroutine("IEnum_afterOnWeaponUnEquied");
		StartCoroutine("IEnum_afterOnWeaponUnEquied", lastWeaponType);
		Destroy(lastWeapon);
	}
	IEnumerator IEnum_afterOnWeaponUnEquied(int itemCategory)
	{
		if(itemCategory == (int)ItemInfo.Type.Pistol || itemCategory == (int)ItemInfo.Type.MachineGun || itemCategory == (int)ItemInfo.Type.Rifle || itemCategory == (int)ItemInfo.Type.ShotGun)
		{
			yield return new WaitForSeconds(0.5f);
		}
		audio.PlayOneShot(audio_weaponChange, 1.5f);
	}
	/// <summary>
	/// In a networked game only the owner's copy binds the camera and HUD; offline any copy that
	/// has them does.
	/// </summary>
	public void OnWeaponEquiped()
	{
		
		

		if((PhotonNetwork.connected))
		{
			if(character.photonView.isMine)
			{
				if(cam)
				{
				cam.weapon = weapon;
				}
				if(hudManager)
				{
				hudManager.Init(this);
				}
			}
		}
		else
		{
			if(cam)
			{
			cam.weapon = weapon;
			}
			if(hudManager)
			{
			hudManager.Init(this);
			}
		}
		// Shows the weapon SelectItem hid, then rotates the right-hand root to suit its type.
		weapon.gameObject.SetActive(true);
		if(weapon.type == (int)ItemInfo.Type.Pistol)
		{
			equipmentRootR.localRotation = Quaternion.Euler(0, 85, -90);
		}
		else if(weapon.type == (int)ItemInfo.Type.Knife)
		{
			equipmentRootR.localRotation = Quaternion.Euler(-10, 70, -90);
		}
		else
		{
			equipmentRootR.localRotation = Quaternion.Euler(-10, 100, -90);
		}
		
		// Started by name so SelectItem can stop it; isWeaponChanging clears 0.5 s later unless
		// another switch starts first.
		StartCoroutine("IEnum_afterOnWeaponEquiped");
	}
	IEnumerator IEnum_afterOnWeaponEquiped()
	{
		yield return new WaitForSeconds(0.5f);
		isWeaponChanging = false;
	}
}
