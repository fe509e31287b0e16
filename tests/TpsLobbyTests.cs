/*
 * Tests the third-person shooter's lobby and locker, which store rooms in the same form as the
 * space game: a FullInspector-serialized Cynotia.Stage.S1 under "content". Covers the profile
 * saved in PlayerPrefs, room lists by stage category, room creation, character purchases, slot
 * opening and item buying. Click paths ending in "#n" pick the n-th of same-named clones counting
 * from 1, and Texts reads labels in hierarchy order, so lists are compared in the order shown.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class TpsLobbyTests : TestBase
{
	/// <summary>
	/// Only active objects are read, so rows of closed or hidden lists are skipped. Every matched
	/// object must have a UILabel.
	/// </summary>
	static string[] Texts(string name) => Host.All().Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.GetComponent<UILabel>().text).ToArray();

	[Fact]
	public void ProfileIsSavedAndComesBackAfterRestart()
	{
		Host.Start("2_lobby");
		TpsUser.ins.AddKill(16);   // exp 16 -> lv 5; gold + clamp(48, 10, 50)
		TpsUser.ins.AddDeath();    // gold - lv
		TpsUser.ins.nick = "Ace";
		TpsUser.ins.gold += 200;
		TpsUser.ins.cash = 30;
		TpsUser.ins.Save_basicStat();
		Run("click btn_locker", "wait 2", "click listItemEquipedItem(Clone)#4/btn", "click listItemEquipedItem(Clone)#2/btn", "click listItemItem(Clone)#1/btn",
			"click btn_changeCharacter", "click listItemCharacter(Clone)#3/btn");

		Host.Start("2_lobby");
		var u = TpsUser.ins;
		// Traced: gold 48 from the kill, minus 5 for the death at level 5, plus 200, minus 100 for
		// the M9 gives 143. Cash 30, minus 5 to open the rifle slot, minus 20 for Commando gives
		// 5.
		Assert.Equal((1, 1, 16f, 5, 48 - 5 + 200 - 100, 30 - 5 - 20, "Ace"), (u.kills, u.deaths, u.exp, u.lv, u.gold, u.cash, u.nick));
		Assert.True(u.isSlotOpens[(int)ItemInfo.Type.Rifle]);
		Assert.Equal(new[] { "Recruit", "Commando" }, u.purchasedCharacterNames);
		Assert.Equal("Commando", u.tpsCharacterInfo.characterName);
		Assert.Equal(new[] { "Fist", "M9" }, u.itemsInInven.Select(i => i.itemName));
		Assert.Equal("M9", u.equipedItems[(int)ItemInfo.Type.Pistol].itemInfo.itemName);
	}

	[Fact]
	public void LobbyShowsRoomsPerStageAndJoinsOneIntoDust()
	{
		Host.Start("2_lobby");
		Run("wait 1");
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Contains("Connected successfully.", Shown());
		Run("click btn_otherRooms", "wait 0.5");
		// Each category label shows its room count and player count, with "player" in the singular
		// for 1.
		Assert.Equal(new[] { "1 room\n[sub]3 players[/sub]", "1 room\n[sub]1 player[/sub]" }, Texts("lb_roomCount"));

		Run("click listItemRoomCategory(Clone)#1", "wait 1");
		Assert.Equal(new[] { "Veterans", "Come On!" }, Texts("lb_roomTitle"));
		// Within the category the room with fewer players comes first, Veterans at 1 of 4 before
		// Come On! at 3 of 8.
		Assert.Equal(new[] { "1/4 Players", "3/8 Players" }, Texts("lb_info1"));
		Run("click listItemRoom(Clone)#2/btn_join", "wait 2");
		// A joined room's name is "room_" followed by its title, and joining loads the dust scene.
		Assert.Equal("room_Come On!", PhotonNetwork.room.name);
		Assert.Equal("dust", Application.loadedLevelName);
	}

	[Fact]
	public void RoomListOpensTheFormAndMakesARoomWhoseTitleAnOpenRoomHas()
	{
		Host.Start("2_lobby");
		Run("wait 1");
		var s1 = new Cynotia.Stage.S1 { sceneName = "dust", roomTitle = "Come On!" };
		var content = FullInspector.SerializationHelpers.SerializeToContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>(s1);
		// The remote room's name is exactly its title, so a new room with the same title needs a
		// different name.
		PhotonNetwork.AddRemoteRoom("Come On!", new Hashtable { { "content", content }, { "sceneName", "dust" } }, 1, 8);   // named after its title
		Run("wait 0.5", "click listItemRoomCategory(Clone)#1", "wait 1", "click btn_createNewRoom", "wait 1");
		Assert.Equal(("dust", "Come On!"), (Text("PopupCreateRoom/lb_map"), Text("input_roomTitle/Label")));

		Run("click PopupCreateRoom/btn_next", "wait 2");
		Assert.Equal("dust", Application.loadedLevelName);
		// The created room's name differs from the taken one, yet its content keeps the title.
		Assert.NotEqual("Come On!", PhotonNetwork.room.name);
		Assert.Equal("Come On!", FullInspector.SerializationHelpers.DeserializeFromContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>((string)PhotonNetwork.room.customProperties["content"]).roomTitle);
	}

	[Fact]
	public void EmptyStageRefusesLowLevelElseCreatesARoomAsTheSpaceGameDoes()
	{
		Host.Start("2_lobby");
		Run("wait 1", "click listItemRoomCategory(Clone)#2");
		// Category 2 requires level 5, which a fresh guest lacks, so a popup opens and no room is
		// joined.
		Assert.Equal("Minimum 5Lv. required", Host.Find("JPopup/popup_ok/lb_msg").GetComponent<UILabel>().text);
		Run("click btn_ok", "wait 1");
		Assert.False(PhotonNetwork.inRoom);

		Run("click listItemRoomCategory(Clone)#1", "click btn_yes");
		Assert.Single(Host.All(), t => t.name == "Panel_fadeScreen(Clone)");   // one fade-out: the level loads once
		Run("wait 2");
		Assert.Equal("dust", Application.loadedLevelName);
		var props = PhotonNetwork.room.customProperties;
		Assert.Equal("dust", props["sceneName"]);
		// A new room starts with both team scores at 0 and room for 8 players.
		Assert.Equal((0, 0), ((int)props["scoreRed"], (int)props["scoreBlue"]));
		Assert.Equal("dust", FullInspector.SerializationHelpers.DeserializeFromContent<Cynotia.Stage.S1, FullInspector.FullSerializerSerializer>((string)props["content"]).sceneName);
		Assert.Equal(8, PhotonNetwork.room.maxPlayers);
	}

	[Fact]
	public void CharactersAreSortedByPriceBoughtWhenAffordableAndSelected()
	{
		Host.Start("3_locker");
		TpsUser.ins.gold = 1200;
		Run("click btn_changeCharacter", "wait 1");
		Assert.Equal(new[] { "Recruit", "Ranger", "Commando" }, Texts("lb_characterName"));
		// Characters are listed by price: the owned Recruit shows Select, then 1000 gold and 20
		// coin.
		Assert.Equal(new[] { "Select", "1000 gold", "20 coin" }, Texts("lb_btn").Take(3));

		Run("click listItemCharacter(Clone)#3/btn");
		Assert.Equal("Not enough diamond", Host.Find("JPopup/popup_yesOrNo/lb_title").GetComponent<UILabel>().text);
		Run("click btn_no", "click listItemCharacter(Clone)#2/btn", "wait 1");
		var locker = Object.FindObjectOfType<LockerManager>();
		// Ranger costs 1000 of the 1200 gold, leaving 200. It is added to the purchased list and
		// saved as the selected character.
		Assert.Equal((200, "Ranger", "char_ranger(Clone)"), (TpsUser.ins.gold, TpsUser.ins.tpsCharacterInfo.characterName, locker.ins_character.name));
		Assert.Equal(new[] { "Recruit", "Ranger" }, TpsUser.ins.purchasedCharacterNames);
		Assert.Equal("Ranger", PlayerPrefs.GetString("selectedCharacterName"));
		var preview = locker.ins_character;
		// The locker preview has no Rigidbody, its movement component is disabled, and it stands
		// at the origin.
		Assert.False(preview.GetComponent<Rigidbody>() || preview.GetComponent<JCharacterMovement>().enabled);
		Assert.Equal(Vector3.zero, preview.transform.position);

		Run("click btn_changeCharacter", "wait 1", "click listItemCharacter(Clone)#1/btn", "wait 1");
		// Selecting the already owned Recruit costs nothing, so gold stays 200.
		Assert.Equal((200, "Recruit", "char_recruit(Clone)"), (TpsUser.ins.gold, TpsUser.ins.tpsCharacterInfo.characterName, locker.ins_character.name));
		Assert.Equal("Recruit", PlayerPrefs.GetString("selectedCharacterName"));
	}

	[Fact]
	public void SlotsShowTheirStateOpenForDiamondsAndTakeABoughtItemIntoThePreviewHand()
	{
		Host.Start("3_locker");
		TpsUser.ins.gold = 400;
		TpsUser.ins.cash = 7;
		Run("wait 1");
		// Each slot shows its equipped item, Empty, or Locked.
		Assert.Equal(new[] { "[99ff00]Fist[-] - Fist", "[99ff00]Pistol[-] - [ff0000]Empty[-]", "[99ff00]MachineGun[-] - [ff0000]Empty[-]", "[99ff00]Rifle[-] - [ff0000]Locked[-]" },
			Texts("lb_itemName").Take(4));

		Run("click listItemEquipedItem(Clone)#4/btn", "click listItemEquipedItem(Clone)#5/btn");
		Assert.Equal("Not enough money", Host.Find("JPopup/popup_yesOrNo/lb_title").GetComponent<UILabel>().text);
		Run("click btn_no");
		// Opening the rifle slot costs 5 cash, taking 7 down to 2, which is too little to open the
		// shotgun slot. The saved flags now hold four open slots.
		Assert.Equal(("[99ff00]Rifle[-] - [ff0000]Empty[-]", "[99ff00]ShotGun[-] - [ff0000]Locked[-]", 2), (Texts("lb_itemName")[3], Texts("lb_itemName")[4], TpsUser.ins.cash));
		Assert.Equal("[true,true,true,true,false,false,false,false,false]", PlayerPrefs.GetString("isSlotOpens"));

		Run("click listItemEquipedItem(Clone)#2/btn", "wait 1");
		Assert.Equal(new[] { "M9", "Desert Eagle" }, Texts("lb_itemName").Where(t => !t.Contains("[")));
		Run("click listItemItem(Clone)#1/btn", "wait 1");
		Assert.Equal(("[99ff00]Pistol[-] - M9", 300), (Texts("lb_itemName")[1], TpsUser.ins.gold));
		var hand = GameObject.Find("equipmentRootR").transform;
		// The M9 costs 100, taking 400 down to 300. Its model is the last child of the right-hand
		// equipment root, and the inventory names are saved.
		Assert.Equal("pistol_m9(Clone)", hand.GetChild(hand.childCount - 1).name);
		Assert.Equal("[\"Fist\",\"M9\"]", PlayerPrefs.GetString("invenItems_names"));
	}

	[Fact]
	public void SelectingAnOwnedItemAddsNoCopyAndAStageShowsItsForbiddenSlots()
	{
		Host.Start("3_locker");
		TpsUser.ins.gold = 400;
		Run("wait 1", "click listItemEquipedItem(Clone)#2/btn", "click listItemItem(Clone)#1/btn", "wait 1",
			"click listItemEquipedItem(Clone)#2/btn", "click listItemItem(Clone)#2/btn", "wait 1");
		Assert.DoesNotContain("popup:", Shown());   // the second list closed too
		Run("click listItemEquipedItem(Clone)#2/btn", "click listItemItem(Clone)#1/btn", "wait 1");
		Assert.Equal(new[] { "Fist", "M9", "Desert Eagle" }, TpsUser.ins.itemsInInven.Select(i => i.itemName));
		// Traced: 400 minus 100 for the M9 minus 250 for the Desert Eagle leaves 50. Picking the
		// owned M9 again adds no copy and charges nothing; the M9 is equipped and the Desert Eagle
		// is not.
		Assert.Equal((50, "M9"), (TpsUser.ins.gold, TpsUser.ins.equipedItems[1].itemName));
		Assert.False(TpsUser.ins.itemsInInven[2].isEquiped);

		Run("click btn_prev", "wait 2", "click listItemRoomCategory(Clone)#2", "click btn_ok", "click btn_locker", "wait 2");
		// After the room category 2 is chosen, the locker shows the MachineGun slot as not allowed
		// in office mode.
		Assert.Equal("[99ff00]MachineGun[-] - [ff0000]Not allowed[-]\n[sub]in office mode[/sub]", Texts("lb_itemName")[2]);
	}
}
