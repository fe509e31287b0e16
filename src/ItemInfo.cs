/*
 * Asset holding an item's shop and combat data; the integer value of category also indexes the
 * player's equipped-item slots.
 */
using UnityEngine;
public class ItemInfo : ScriptableObject {

	public enum Type { Fist, Pistol, MachineGun, Rifle, ShotGun, Launcher, Grenade, Knife, Etc }
	
	public string itemName;
	public Type category;
	public string prefabName;
	public int price_gold;
	public int price_cash;

	public float power;
	public float fireRate;
	public int magazine;
	public int maxBulletQuatity;
}
