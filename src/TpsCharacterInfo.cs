/*
 * Asset holding one playable character's prefab, texture paths, required level, prices and hit
 * points.
 */
using UnityEngine;

public class TpsCharacterInfo : ScriptableObject {
	public string characterName;
	public string prefabName;

	public string path_texDiffuse;
	public string path_texNormal;

	public int requiredLv;
	public int price_gold;
	public int price_cash;

	public float hp;

}
