using UnityEngine;

/// <summary>
/// In-game HUD of the local character: held weapon and its ammo, the blood flash when hit and the
/// hit mark when a shot lands on someone else.
/// </summary>
public class TpsHudManager : MonoBehaviour
{
	public static TpsHudManager ins;

	public UILabel lb_weaponName;
	public UILabel lb_ammo;
	public UIWidget sprite_blood;
	public UIWidget sprite_hitMark;

	TpsWeaponManager weaponManager;

	void Awake()
	{
		ins = this;
		sprite_blood.alpha = 0;
		sprite_hitMark.alpha = 0;
	}

	public void Init(TpsWeaponManager weaponManager)
	{
		this.weaponManager = weaponManager;
		Update();
	}

	// The weapon changes without a new Init after a grenade throw, and ammo changes on every shot,
	// so the labels follow the manager each frame.
	void Update()
	{
		if (!weaponManager || !weaponManager.weapon)
			return;
		Weapon weapon = weaponManager.weapon;
		InvenItemInfo item = TpsUser.ins.equipedItems[weapon.type];
		lb_weaponName.text = item.itemInfo.itemName;

		if (weapon.type == (int)ItemInfo.Type.Fist || weapon.type == (int)ItemInfo.Type.Knife)
			lb_ammo.text = string.Empty;
		else if (weapon.type == (int)ItemInfo.Type.Grenade || weapon.type == (int)ItemInfo.Type.Etc)
			lb_ammo.text = item.bulletQuantity.ToString();
		else
			lb_ammo.text = weapon.bulletsInMagazine + " / " + item.bulletQuantity;
	}

	public void ShowBloodEffect()
	{
		Flash(sprite_blood, 1f);
	}

	public void ShowHitMark()
	{
		Flash(sprite_hitMark, 0.3f);
	}

	void Flash(UIWidget widget, float duration)
	{
		LeanTween.cancel(widget.gameObject);
		widget.alpha = 1;
		LeanTween.value(widget.gameObject, (t) => { widget.alpha = t; }, 1f, 0f, duration);
	}
}
