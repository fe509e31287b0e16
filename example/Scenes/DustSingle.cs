using System.Collections.Generic;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	// The shooter's single-play stage (mission mode, offline) on the dust map: the stage allows a knife, a pistol
	// and grenades with their starting ammo; the player stands at (-10, 0, 0) facing +x, a JAi soldier wanders at (0, 0, -20).
	static void DustSingle()
	{
		DustMap();
		var allowed = new[] { (ItemInfo.Type.Knife, 0), (ItemInfo.Type.Pistol, 24), (ItemInfo.Type.Grenade, 2) };
		var stage = TpsStage("dust_single", 1, System.Array.ConvertAll(allowed, a => a.Item1));
		stage.s1.mode = Cynotia.Stage.ObjectiveOfS1.ModeName.Mission;
		Object.FindObjectOfType<TpsUser>().stage = stage;
		Add<SingleGameManager>("SingleGameManager", null, g => g.allowedItems = new List<SingleGameManager.AllowedItem>(System.Array.ConvertAll(allowed,
			a => new SingleGameManager.AllowedItem { type = a.Item1, initBulletQuantity = a.Item2 })));
		Object.Instantiate(Resources.Load("characters/char_recruit"), new Vector3(-10, 0, 0), Quaternion.LookRotation(Vector3.right));
		var ai = Character("ai_soldier", true);
		ai.transform.position = new Vector3(0, 0, -20);
		ai.GetComponent<JCharacterHealth>().hp = 100;
		Add<JAi>(ai);
	}
}
