/*
 * Drives the workshop scene end to end through scripted input and checks its panel labels, the
 * user's gold, cash and ship list, and the JSON saved in PlayerPrefs. Each test starts the scene
 * with Host.Start, uses Next to pan the camera to a ship, presses buttons with Click, then reads
 * the results through Text, Row and Active. The asserted numbers rest on the starting state the
 * tests expect: Falcon owned, 1000 gold, and exactly enough cash to buy Phoenix.
 */
using System.Linq;
using Cynotia;
using UnityEngine;
using Xunit;

public class WorkShopTests : TestBase
{
	const string Panel = "UI Root/WorkShopManager/shipInfoPanel/";

	/// <summary>
	/// Reads one label from the i-th cloned equipment row, where the bracketed index picks among
	/// rows with the same name; a six-part ship has rows 0 to 5.
	/// </summary>
	static string Row(int i, string label) => Text(Panel + "equipLiRoot/p_li_weapon(Clone)[" + i + "]/" + label);
	/// <summary>
	/// Uses activeSelf, the object's own flag, so a button counts as shown even if a parent is
	/// hidden.
	/// </summary>
	static bool Active(string name) => Host.Find(Panel + name).activeSelf;
	/// <summary>
	/// Returns the persisted user JSON; tests check its prefix to learn which ship is stored first.
	/// </summary>
	static string Saved() => PlayerPrefs.GetString("cynotiaUserS1");

	// The camera pans down one ship (10 units) per step and settles on it.
	string Next(int ships = 1) => Run("axis Vertical -1", "wait " + (0.5f * ships), "axis Vertical 0", "wait 2");

	/// <summary>
	/// Sends all clicks in one Run and fails on any non-empty result from it.
	/// </summary>
	void Click(params string[] paths) => Assert.Equal("", Run(paths.Select(p => "click " + p).ToArray()));

	[Fact]
	public void MovingTheCameraShowsEachShipWithItsPartsAndPrice()
	{
		Host.Start("cynotia_3_workShop");
		Assert.Equal("Falcon", Text(Panel + "lb_shipName"));
		Assert.True(Active("btn_selected"));
		Assert.False(Active("btn_buy"));
		Assert.Equal("Lv. 1/30", Row(1, "lb_lv"));
		Assert.Equal("Hp : 50", Row(1, "lb_description"));
		Assert.Equal("120", Row(1, "lb_upgradeCost"));

		// One step down reaches Raven, which is not owned, so only the buy button shows.
		Next();
		Assert.Equal("Raven", Text(Panel + "lb_shipName"));
		Assert.True(Active("btn_buy") && !Active("btn_select") && !Active("btn_selected"));
		Assert.Equal("3000", Text(Panel + "btn_buy/lb_price"));
		Assert.Equal(App.ins.r.gold.icon, Host.Find(Panel + "btn_buy/uiTex_goldOrCashIcon").GetComponent<UITexture>().mainTexture);
		Assert.Equal(6, Host.Find(Panel + "equipLiRoot").transform.childCount);
		Assert.Equal("Speed : 130\nAccel : 10\nBoost : 30", Row(2, "lb_description"));
		// Parts of an unowned ship have no upgrade button.
		Assert.False(Host.Find(Panel + "equipLiRoot/p_li_weapon(Clone)[0]/btn_upgrade").activeSelf);

		Next();
		Assert.Equal("Phoenix", Text(Panel + "lb_shipName"));
		Assert.Equal("10", Text(Panel + "btn_buy/lb_price"));
		// Phoenix is priced in cash, so the icon switches from gold to cash.
		Assert.Equal(App.ins.r.cash.icon, Host.Find(Panel + "btn_buy/uiTex_goldOrCashIcon").GetComponent<UITexture>().mainTexture);
		Assert.Equal("missileLauncher", Row(5, "lb_name"));
		Assert.Equal("Power : 5.0\nShot a Round : 12\nCapacity : 6", Row(5, "lb_description"));

		// The finally block resets the list to null so later tests see the scene's own ships.
		Static.ships_inShop = Scenes.Ships().Take(2).ToList();   // a shop list of two replaces the scene's three
		try
		{
			Run("load cynotia_3_workShop");
			// Two steps from the first of only two ships overshoot the end of the list.
			Next(2);
			Assert.Equal(0, Camera.main.transform.position.y, 1);   // the camera stops at the last ship, Raven's place
			// Overshooting must not log errors.
			Assert.Empty(PlayerLoop.Errors);
			Assert.Equal("Raven", Text(Panel + "lb_shipName"));
		}
		finally { Static.ships_inShop = null; }
	}

	[Fact]
	public void BuyingWithCashOwnsAndSelectsTheShip()
	{
		Host.Start("cynotia_3_workShop");
		// Two steps reach Phoenix, the ship bought with cash.
		Next(2);
		Click("btn_buy");
		Assert.Equal("Phoenix purchased.", Text("UI Root/JUi/centerMsg/lb_msg"));
		Assert.Equal(0, Cynotia.User.ins.s.cash);
		// The bought ship goes to the front of the list, ahead of Falcon.
		Assert.Equal(new[] { "Phoenix", "Falcon" }, Cynotia.User.ins.s1.myShips.Select(s => s.name));
		Assert.True(Active("btn_selected") && !Active("btn_buy"));
		Assert.True(Host.Find(Panel + "equipLiRoot/p_li_weapon(Clone)[5]/btn_upgrade").activeSelf);
		Assert.StartsWith("{\"myShips\":[{\"name\":\"Phoenix\"", Saved());
	}

	[Fact]
	public void BuyingShortOfGoldIsRefused()
	{
		Host.Start("cynotia_3_workShop");
		Next();
		Click("btn_buy");
		Assert.Equal("Not enough gold", Text("UI Root/JUi/centerMsg/lb_msg"));
		// 1000 gold is below Raven's price of 3000, so nothing is spent.
		Assert.Equal(1000, Cynotia.User.ins.s.gold);
		Assert.Equal("Falcon", Cynotia.User.ins.s1.myShips.Single().name);
		Assert.True(Active("btn_buy"));
	}

	[Fact]
	public void SelectingAnOwnedShipPutsItFirstAndBackOrEscapeGoesToTheLobby()
	{
		Host.Start("cynotia_3_workShop");
		Next(2);
		Click("btn_buy");
		// Vertical +1 held for 1 second is two steps back at 0.5 seconds each, from Phoenix to
		// Falcon.
		Run("axis Vertical 1", "wait 1", "axis Vertical 0", "wait 2");
		Assert.Equal("Falcon", Text(Panel + "lb_shipName"));
		Assert.True(Active("btn_select"));
		Click(Panel + "btn_select");
		Assert.True(Active("btn_selected") && !Active("btn_select"));
		Assert.StartsWith("{\"myShips\":[{\"name\":\"Falcon\"", Saved());
		// Selecting moves Falcon to the front and Phoenix stays behind it.
		Assert.Equal("Phoenix", Cynotia.User.ins.s1.myShips[1].name);

		Run("key Escape", "wait 2");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
		Run("load cynotia_3_workShop", "click btn_back", "wait 2");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
	}

	[Fact]
	public void UpgradingEachPartPaysRaisesItsLevelAndRecomputesItsStats()
	{
		Host.Start("cynotia_3_workShop");
		Next(2);
		Click("btn_buy");
		Click(Enumerable.Range(0, 6).Select(i => Panel + "equipLiRoot/p_li_weapon(Clone)[" + i + "]/btn_upgrade").ToArray());
		// Six upgrades at 120 gold each: 1000 - 720 leaves 280.
		Assert.Equal(1000 - 6 * 120, Cynotia.User.ins.s.gold);
		Assert.Equal("Upgrade success (2/30)", Text("UI Root/JUi/centerMsg/lb_msg"));
		Assert.Equal("Lv. 2/30", Row(5, "lb_lv"));
		// The upgrade cost rises from 120 to 140 after going from level 1 to 2.
		Assert.Equal("140", Row(5, "lb_upgradeCost"));

		var ship = Object.FindObjectsOfType<SpaceShip>().Single(s => s.name == "Phoenix");
		Assert.Equal(1602, ship.radar.rangeRadius);
		// The radar's collider radius must follow its range.
		Assert.Equal(1602, ship.radar.GetComponent<SphereCollider>().radius);
		Assert.Equal((81f, 161f), (ship.GetComponent<J.Destroyable>().hp, ship.engine.speed), new Near());
		Assert.Equal((81f, 30.3f), (ship.body.hp, ship.engine.boostEnergy), new Near());
		Assert.Equal((33.0f, 6.1f), (ship.shield.hp, ship.shield.rechargeSpeed), new Near());
		var vulcan = ship.weapons[0];
		Assert.Equal((1.8f, 0.0995f), (vulcan.pow, vulcan.shotInterval), new Near());
		var missiles = ship.weapons[1];
		Assert.Equal((5.2f, 7f), (missiles.pow, (float)missiles.shotCount), new Near());
		Assert.Contains("{\"name\":\"missileLauncher\",\"lv\":2}", Saved());

		// Restarting the scene reloads from the save, so the level 2 parts must persist.
		Host.Start("cynotia_3_workShop");
		Next(2);
		Assert.Equal("Lv. 2/30", Row(0, "lb_lv"));
		Assert.Equal("Detection Range : 1,602", Row(0, "lb_description"));
	}

	[Fact]
	public void UpgradeIsRefusedAtMaxLevelOrWhenShortOfGold()
	{
		Host.Start("cynotia_3_workShop");
		// The level is raised and saved, then the scene restarts so the panel is rebuilt from the
		// save.
		Cynotia.User.ins.s1.myShips[0].equips[0].lv = 30;
		Cynotia.User.ins.Save();
		Host.Start("cynotia_3_workShop");
		Assert.Equal("Lv. 30/30", Row(0, "lb_lv"));
		Click(Panel + "equipLiRoot/p_li_weapon(Clone)[0]/btn_upgrade");
		Assert.Equal("Max Lv. reached", Text("UI Root/JUi/centerMsg/lb_msg"));
		Assert.Equal(1000, Cynotia.User.ins.s.gold);
		Assert.Equal(30, Cynotia.User.ins.s1.myShips[0].equips[0].lv);

		// 119 is one short of the 120 cost.
		Cynotia.User.ins.s.gold = 119;
		Click(Panel + "equipLiRoot/p_li_weapon(Clone)[1]/btn_upgrade");
		Assert.Equal("Not enough gold", Text("UI Root/JUi/centerMsg/lb_msg"));
		Assert.Equal(("Lv. 1/30", "Hp : 50", 119), (Row(1, "lb_lv"), Row(1, "lb_description"), Cynotia.User.ins.s.gold));
	}

	/// <summary>
	/// Compares float pairs with a tolerance of 1e-3 on the first item and 1e-4 on the second,
	/// which the shot interval 0.0995 needs. The hash is always 0, so Equals alone decides a match.
	/// </summary>
	class Near : System.Collections.Generic.IEqualityComparer<(float, float)>
	{
		public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 1e-3f && Mathf.Abs(a.Item2 - b.Item2) < 1e-4f;
		public int GetHashCode((float, float) v) => 0;
	}
}
