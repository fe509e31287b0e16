/*
 * Keeps the player's persistent profile in one scene-surviving instance reached through
 * TpsUser.ins. Awake loads stats, options, slots, purchases and inventory from PlayerPrefs, or
 * writes the defaults on the first run. AddKill and AddDeath update the stats, mirror the counters
 * into the Photon player's custom properties inside a room, and save. The inventory is stored as
 * index-aligned arrays, and item data is matched back by name against allItems.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Hashtable = ExitGames.Client.Photon.Hashtable;

[System.Serializable]
public class InvenItemInfo
{
	public string itemName;
	public bool isEquiped;
	public bool isDisabled;
	public int quantity;
	public int bulletQuantity;
	public InvenItemInfo(string itemName, ItemInfo itemInfo, bool isEquiped, int quantity, int bulletQuantity)
	{
		this.itemName = itemName;
		this.itemInfo = itemInfo;
		this.isEquiped = isEquiped;
		this.quantity = quantity;
		this.bulletQuantity = bulletQuantity;
	}
	/// <summary>
	/// As a property it is not serialized by Unity, so Save_itemsInInven and Load_itemsInInven
	/// restore it from allItems by itemName.
	/// </summary>
	public ItemInfo itemInfo { get; set; }
}
public class TpsUser : MonoBehaviour
{
	//basic
	public Texture2D icon;
	public string clan = "testClan";
	public string nick = "testNick";
	public int kills = 0;

	public int deaths = 0;

	public float exp = 0;

	public int lv = 0;

	public int gold = 0;

	public int cash = 0;

	public bool isRemoveAds = false;

	//in game
	public string selectedCharacterName;

	public Cynotia.Option option;
	[HideInInspector]
	public float initHp;

	[HideInInspector]
	public float initStamina = 80;
	[HideInInspector]
	public TpsCharacterInfo tpsCharacterInfo;
	public int currentEquipIndex = 0;

	public Cynotia.Stage stage;
	public List<bool> isSlotOpens;
	public List<string> purchasedCharacterNames;
	public List<string> purchasedStageNames;
	public List<InvenItemInfo> itemsInInven;
	/// <summary>
	/// Indexed by (int)category and null where nothing of that category is equipped; the list must
	/// already have its length, since saving and loading only overwrite entries.
	/// </summary>
	public List<InvenItemInfo> equipedItems;

	[HideInInspector]
	public List<ItemInfo> allItems;

	public static TpsUser ins;
	/// <summary>
	/// A second instance destroys itself, and the surviving one is kept across scene loads.
	/// </summary>
	void Awake()
	{
		//singleton
		if(ins)
		{
			Destroy(gameObject);
		}
		else
		{
			ins = this;
			
		}
		DontDestroyOnLoad(gameObject);
		
		allItems = Resources.LoadAll<ItemInfo>("datas/items").ToList();

		// The first instance restores the saved profile; on the first run it saves the starting one.
		if(ins != this) return;
		if(PlayerPrefs.HasKey("exp"))
		{
			Load_basicStat(); Load_option(); Load_slotOpens(); Load_purchasedCharacters(); Load_purchasedStageNames(); Load_itemsInInven();
		}
		else
		{
			Save_basicStat(); Save_option(); Save_slotOpens(); Save_purchasedCharacters(); Save_purchasedStageNames(); Save_itemsInInven();
		}
	}
	void Start()
	{
		lv = CalcLv(exp);
	}
	/// <summary>
	/// The victim's level is added to exp and pays three gold per level, held within 10 to 50:
	/// level 2 gives 10, level 8 gives 24, level 20 gives 50.
	/// </summary>
	public void AddKill(int deadPlayerLv)
	{
		kills++;
		exp += deadPlayerLv;
		gold += Mathf.Clamp(3 * deadPlayerLv, 10, 50);
		lv = CalcLv(exp);

		if(PhotonNetwork.inRoom)
		{

			PhotonPlayer player = PhotonNetwork.player;
			// Reads the current count, so the "kills" property must already hold an int.
			Hashtable prop = new Hashtable() {{"kills", (int)PhotonNetwork.player.customProperties["kills"] + 1}};
			player.SetCustomProperties(prop);
		}
		Save_basicStat();
	}
	/// <summary>
	/// Opens an interstitial ad, then charges gold equal to the player's level, never below zero:
	/// at level 5 with 3 gold the result is 0.
	/// </summary>
	public void AddDeath()
	{
		JSceneManager.instance.isInterstisialAdsOpen = true;
		AndroidAdMobController.instance.StartInterstitialAd();
		
		deaths++;
		gold -= 1 * lv;
		gold = Mathf.Max(0, gold);
		
		if(PhotonNetwork.inRoom)
		{
			PhotonPlayer player = PhotonNetwork.player;
			Hashtable prop = new Hashtable() {{"deaths", (int)PhotonNetwork.player.customProperties["deaths"] + 1}};
			player.SetCustomProperties(prop);
		}
		Save_basicStat();
	}
	/// <summary>
	/// Level is the rounded square root of exp plus one: exp 0 gives 1, exp 2 gives 2, exp 16 gives
	/// 5.
	/// </summary>
	private int CalcLv(float exp)
	{
		return Mathf.RoundToInt(Mathf.Pow(exp, 0.5f)) + 1;
	}
	/// <summary>
	/// Expects the current slot to hold an item; a null entry throws.
	/// </summary>
	public string GetCurrentEquipPrefabName()
	{
		return equipedItems[currentEquipIndex].itemInfo.prefabName;
	}
	void OnJoinedLobby()
	{
		PhotonNetwork.player.name = nick;
	}
	#region local save/load
	//basic
	public void Save_basicStat()
	{
		PlayerPrefs.SetString("nick", nick);
		PlayerPrefs.SetInt("kills", kills);
		PlayerPrefs.SetInt("deaths", deaths);
		PlayerPrefs.SetFloat("exp", exp);
		PlayerPrefs.SetInt("gold", gold);
		PlayerPrefs.SetInt("cash", cash);
		// selectedCharacterName is refreshed from the current character asset before saving, and
		// left as it is when none is set.
		if(tpsCharacterInfo) PlayerPrefs.SetString("selectedCharacterName", selectedCharacterName = tpsCharacterInfo.characterName);
	}
	public void Load_basicStat()
	{
		nick = PlayerPrefs.GetString("nick", nick);
		kills = PlayerPrefs.GetInt("kills", kills);
		deaths = PlayerPrefs.GetInt("deaths", deaths);
		exp = PlayerPrefs.GetFloat("exp", exp);
		lv = CalcLv(exp);
		gold = PlayerPrefs.GetInt("gold", gold);
		cash = PlayerPrefs.GetInt("cash", cash);
		selectedCharacterName = PlayerPrefs.GetString("selectedCharacterName", selectedCharacterName);
		// When no asset under datas/tpsCharacterInfos has the saved name, the current asset is
		// kept.
		tpsCharacterInfo = Resources.LoadAll<TpsCharacterInfo>("datas/tpsCharacterInfos").FirstOrDefault(x => x.characterName == selectedCharacterName) ?? tpsCharacterInfo;
	}
	//option
	public void Save_option()
	{
		PlayerPrefs.SetFloat("lookSpeed", option.lookSpeed);
		PlayerPrefs.SetFloat("lookSmooth", option.lookSmooth);
	}

	public void Load_option()
	{
		option.lookSpeed = PlayerPrefs.GetFloat("lookSpeed", option.lookSpeed);
		option.lookSmooth = PlayerPrefs.GetFloat("lookSmooth", option.lookSmooth);
	}
	//inven items
	public void Save_slotOpens()
	{
		PlayerPrefsX.SetBoolArray("isSlotOpens", isSlotOpens.ToArray());
	}
	public void Load_slotOpens()
    {
        isSlotOpens = PlayerPrefsX.GetBoolArray("isSlotOpens").ToList();
    }
	//chracters
	public void Save_purchasedCharacters()
	{
		PlayerPrefsX.SetStringArray("purchasedCharacterNames", purchasedCharacterNames.ToArray());
	}
	public void Load_purchasedCharacters()
	{
		purchasedCharacterNames = PlayerPrefsX.GetStringArray("purchasedCharacterNames").ToList();
	}
	//stages
	public void Save_purchasedStageNames()
	{
		PlayerPrefsX.SetStringArray("purchasedStageNames", purchasedStageNames.ToArray());
	}
	public void Load_purchasedStageNames()
	{
		purchasedStageNames = PlayerPrefsX.GetStringArray("purchasedStageNames").ToList();
	}
	//inven
	//data
	public void Save_itemsInInven()
	{
		// Refreshes itemInfo by name before it is read below; a name with no matching asset leaves
		// it null.
		foreach(var item in itemsInInven)
			item.itemInfo = allItems.Find(x => x.itemName == item.itemName);
		
		int count = itemsInInven.Count;
		print(count.ToString());
		// Each slot takes the first equipped item of its category and is refilled to its maximum
		// bullets.
		for(int i = 0; i < equipedItems.Count; i++)
		{
			equipedItems[i] = itemsInInven.Find(x => ((int)x.itemInfo.category == i) && (x.isEquiped == true));
			if(equipedItems[i] != null)
			{
				equipedItems[i].bulletQuantity = equipedItems[i].itemInfo.maxBulletQuatity;
			}
		}

		// The entries are split into three parallel arrays, where entry i of each describes the
		// same item.
		List<string> invenItems_names = new List<string>();
		List<bool> invenItems_isEquiped = new List<bool>();
		List<int> invenItems_quantity = new List<int>();
		for(int i = 0; i < itemsInInven.Count; i++)
		{
			invenItems_names.Add(itemsInInven[i].itemName);
			invenItems_isEquiped.Add(itemsInInven[i].isEquiped);
			invenItems_quantity.Add(itemsInInven[i].quantity);
		}
		PlayerPrefsX.SetStringArray("invenItems_names", invenItems_names.ToArray());
		PlayerPrefsX.SetBoolArray("invenItems_isEquiped", invenItems_isEquiped.ToArray());
		PlayerPrefsX.SetIntArray("invenItems_quantity", invenItems_quantity.ToArray());
	}
	void Load_itemsInInven()
	{
		itemsInInven.Clear();
		List<string> invenItems_names = PlayerPrefsX.GetStringArray("invenItems_names").ToList();
		List<bool> invenItems_isEquiped = PlayerPrefsX.GetBoolArray("invenItems_isEquiped").ToList();
		List<int> invenItems_quantity = PlayerPrefsX.GetIntArray("invenItems_quantity").ToList();
		for(int i = 0; i < invenItems_names.Count; i++)
		{
			// Every saved name must match an asset in allItems, since its maxBulletQuatity is read
			// next.
			ItemInfo itemInfo = allItems.Find(x=> x.itemName == invenItems_names[i]);
			InvenItemInfo invenItemInfo = new InvenItemInfo(invenItems_names[i], itemInfo, invenItems_isEquiped[i], invenItems_quantity[i], itemInfo.maxBulletQuatity);
			itemsInInven.Add(invenItemInfo);
		}
		// Slots are rebuilt as in Save_itemsInInven; in addition, an item whose isSlotOpens entry
		// is false is marked disabled and OnItemSelected then refuses it, so isSlotOpens must be
		// at least as long as equipedItems.
		for(int i = 0; i < equipedItems.Count; i++)
		{
			equipedItems[i] = itemsInInven.Find(x => ((int)x.itemInfo.category == i) && (x.isEquiped == true));
			if(equipedItems[i] != null)
			{
				equipedItems[i].bulletQuantity = equipedItems[i].itemInfo.maxBulletQuatity;
				if(isSlotOpens[i])
				{
					equipedItems[i].isDisabled = false;
				}
				else
				{
					equipedItems[i].isDisabled = true;
				}
			}
		}
	}
	#endregion

}
