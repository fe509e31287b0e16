/*
 * Sets a spawned character's stats and skin in Start. In a room, the owner's "characterName"
 * property selects a TpsCharacterInfo asset. The owning client then publishes initHp and hp as
 * player properties, and remote copies read hp from those properties. Offline, the locally chosen
 * info is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TpsCharacterCustomize : Photon.MonoBehaviour
{
	JCharacterHealth healthManager;
	TpsCharacterInfo character;
	void Awake ()
	{
		healthManager = GetComponent<JCharacterHealth>();
	}

	void Start ()
	{
		if (PhotonNetwork.inRoom) {
			string characterName = (string)photonView.owner.customProperties["characterName"];
			List<TpsCharacterInfo> infos= Resources.LoadAll<TpsCharacterInfo>("datas/tpsCharacterInfos").ToList<TpsCharacterInfo>();
			character = infos.Find(x=>x.characterName==characterName);
			if (photonView.isMine) {

				TpsUser.ins.initHp = character.hp;
				// Two separate SetCustomProperties calls, one for initHp and one for hp.
				photonView.owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable(){{"initHp", character.hp}});
				
				photonView.owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "hp", character.hp } });
				healthManager.hp = character.hp;

			} else {
				// Remote copies take the hp property as published by the owner.
				healthManager.hp = (float)photonView.owner.customProperties["hp"];
			}
		} else {
			character = TpsUser.ins.tpsCharacterInfo;
			TpsUser.ins.initHp = character.hp;
		}

		// The skin is swapped only when a diffuse path is set; LOD2 receives only the diffuse
		// texture, not the normal map.
		if (character.path_texDiffuse != string.Empty) {
			Texture2D texDiffuse = Resources.Load<Texture2D>("characters/Textures/" + character.path_texDiffuse);
			Texture2D texNormal = Resources.Load<Texture2D>("characters/Textures/" + character.path_texNormal);
			transform.GetChild(0).FindChild("genSWAT_LOD0").renderer.material.SetTexture("_MainTex", texDiffuse);
			transform.GetChild(0).FindChild("genSWAT_LOD0").renderer.material.SetTexture("_BumpMap", texNormal);
			transform.GetChild(0).FindChild("genSWAT_LOD2").renderer.material.SetTexture("_MainTex", texDiffuse);
		}
	}


}
