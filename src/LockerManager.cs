/*
 * Runs the locker scene. Awake loads every character info asset and sorts it for the character
 * popup. Start shows the user's current character as a static preview and lists the equipped
 * items. Each frame the gold and diamond labels are refreshed, and Escape closes the newest popup
 * or returns to the lobby. SetCharacter records the choice on TpsUser.ins and replaces the preview
 * instance.
 */
using UnityEngine;
using System.Linq;
public class LockerManager : MonoBehaviour
{
	public UILabel lb_gold;
	public UILabel lb_cash;
	public GameObject p_listItemEquipedItem;
	public Transform root_listItemEquipedItem;

	[HideInInspector]
	public System.Collections.Generic.List<TpsCharacterInfo> characters;
	[HideInInspector]
	public GameObject ins_character;
	PopupCharacterList popup_characterList;
	void Awake ()
	{
		characters = Resources.LoadAll<TpsCharacterInfo> ("datas/tpsCharacterInfos").ToList ();
		// The list is sorted by cash, with gold breaking ties, so (0 cash, 500 gold) comes before
		// (0, 900), which comes before (10, 0).
		characters = characters.OrderBy (x=>x.price_cash).ThenBy (x => x.price_gold).ToList ();

		popup_characterList = FindObjectOfType<PopupCharacterList> ();
	}

	void Start ()
	{
		SetCharacter (TpsUser.ins.tpsCharacterInfo);
		UpdateWeaponList ();
	}

	public void UpdateWeaponList()
	{
		// There is one row per slot. Index i is cast to ItemInfo.Type, so slot order has to follow
		// the enum order, and isSlotOpens must be at least as long as equipedItems.
		for (int i = 0; i < TpsUser.ins.equipedItems.Count; i++) {
			GameObject go = Instantiate (p_listItemEquipedItem) as GameObject;
			go.transform.parent = root_listItemEquipedItem;
			go.transform.localScale = Vector3.one;
			// Rows step down by 115 units: 584, 469, 354.
			go.transform.localPosition = new Vector3 (-332, 584 - 115 * i, 0);

			go.GetComponent<ListItemEquipedItem> ().UpdateUi ((ItemInfo.Type)i, TpsUser.ins.equipedItems [i], TpsUser.ins.isSlotOpens[i]);
		}
	}

	void Update ()
	{
		if (TpsUser.ins) {
			// "N0" adds group separators and no decimals under the current culture, for example
			// 12345 becomes "12,345".
			lb_gold.text = "Gold : " + TpsUser.ins.gold.ToString ("N0");
			lb_cash.text = "Diamond : " + TpsUser.ins.cash.ToString ("N0");
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Last() is the most recently opened popup, so repeated presses close popups newest
			// first.
			if (JPopup.instance.activePopups.Count > 0)
				JPopup.instance.HideCustomPopup (JPopup.instance.activePopups.Last ().GetComponent<UIPanel> ());
			else
				App.ins.LoadLevel ("2_lobby");
		}
	}

	public void OnClick_changeCharacter()
	{
		popup_characterList.Show ();
	}

	public void OnClick_prev()
	{
		App.ins.LoadLevel ("2_lobby");
	}

	public void OnClick_next()
	{
		App.ins.LoadLevel (TpsUser.ins.stage.s1.sceneName);
	}


	public void SetCharacter(TpsCharacterInfo characterInfo)
	{
		TpsUser.ins.tpsCharacterInfo = characterInfo;

		if (ins_character) {
			Destroy (ins_character);
		}

		// The preview prefab comes from the loaded copy with the same characterName. If no copy
		// matches, info is null and the next line throws.
		TpsCharacterInfo info = characters.Find (x => x.characterName == characterInfo.characterName);
		ins_character = Instantiate (Resources.Load ("characters/" + info.prefabName, typeof(GameObject))) as GameObject;

		ins_character.GetComponent<JCharacter> ().isLocal = true;
		ins_character.GetComponent<JCharacter> ().canControl = false;
		// The physics, network and indicator components are removed and movement is disabled, so
		// the preview stays a still model.
		Destroy (ins_character.rigidbody);
		Destroy (ins_character.GetComponent<CharacterIndicator> ());
		Destroy (ins_character.GetComponent<CharacterNetControl> ());
		ins_character.GetComponent<JCharacterMovement> ().enabled = false;
		ins_character.transform.position = Vector3.zero;
		ins_character.transform.rotation = Quaternion.Euler (0, 135, 0);

		// This points the model's IK aim at the scene object "aimTarget".
		ins_character.GetComponentInChildren<RootMotion.FinalIK.AimIK> ().solver.target = GameObject.Find ("aimTarget").transform;
	}
}
