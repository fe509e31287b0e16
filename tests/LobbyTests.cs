/*
 * Drives the lobby scene through the inherited Run steps (tap a tile, wait some seconds, click a
 * button, load a scene), then checks objects found by name, the text returned by Shown(), the live
 * user data and what PlayerPrefs holds. Every test first calls Start, which loads the lobby fresh;
 * T, Icon, Saved and WalkTo wrap the common lookups and the select-then-move sequence. The
 * expected numbers follow from a player who begins on the Outpost with 10 action points, 1000 gold
 * and 10 cash, as the asserts on U show.
 */
using System.Linq;
using Cynotia;
using UnityEngine;
using Xunit;

// The space-ship lobby's tile map (scene cynotia_2_lobby): t_000_000 Outpost (start, single-play stage), t_002_000 Hangar (shop),
// t_004_000 Arena (multiplay), t_001_003 Nebula (800 gold), t_003_003 Asteroids (unwalkable), t_005_003 Crystal moon (20 cash),
// t_000_006 Dark zone (800 gold, behind Nebula), t_002_006 Ruins (under construction), t_004_006 Far star (1500 gold, not reachable).
public class LobbyTests : TestBase
{
	/// <summary>
	/// Looks the tile up by its object name, such as t_004_000, and returns its Tile component.
	/// </summary>
	static Tile T(string name) => GameObject.Find(name).GetComponent<Tile>();
	/// <summary>
	/// The live user data; tests both read it and write into it to set up a case.
	/// </summary>
	static J.User.S U => User.ins.s;
	static Vector3 Icon => GameObject.Find("playerIcon").transform.position;
	/// <summary>
	/// Joins the saved tile entries with spaces so one tile's entry, such as 001_003/True, can be
	/// found with Assert.Contains.
	/// </summary>
	static string Saved => string.Join(" ", PlayerPrefsX.GetStringArray("cynotia_tile"));

	/// <summary>
	/// The half-second wait gives the freshly loaded scene frames to run before the first tap.
	/// </summary>
	void Start() { Host.Start("cynotia_2_lobby"); Run("wait 0.5"); }

	/// <summary>
	/// Selects the tile, waits a second, presses move and then waits three seconds for the icon to
	/// walk the path.
	/// </summary>
	void WalkTo(string tile) => Run("tap " + tile, "wait 1", "click btn_move", "wait 3");

	[Fact]
	public void SelectingATileShowsItsInfoAndThePathCost()
	{
		Start();
		Run("tap t_004_000", "wait 1");
		Assert.Equal("selected", T("t_004_000").renderer.sharedMaterial.name);
		Assert.Equal("deselected", T("t_000_000").renderer.sharedMaterial.name);
		// Precision 1 compares the two values rounded to one decimal place, so this checks the
		// info panel has slid in to x 443.
		Assert.Equal(443, GameObject.Find("panel_tileInfo").transform.localPosition.x, 1);
		var shown = Shown();
		Assert.Contains("panel_tileInfo/lb_tileName = \"Arena\"", shown);
		Assert.Contains("lb_description = \"Arena: a sector of the Cynotia belt.\"", shown);
		Assert.Contains("root_trialInterval/lb_trialInterval = \"10 : 00\"", shown);
		Assert.Contains("lb_upCostTrialInterval = \"100\"", shown);
		Assert.DoesNotContain("lb_missionTimeLimit", shown);   // a multiplay tile has no time limit
		// The path below has three tiles and so two steps, which is where the cost of 2 action
		// points comes from.
		Assert.Contains("indicator_move/lb_actionPoints = \"2\"", shown);
		Assert.Equal(new[] { "t_000_000", "t_002_000", "t_004_000" }, Object.FindObjectOfType<J.PathFinder>().finalPath.Select(n => n.name));

		// The longer wait lets the panel finish its slide back in before its position is read.
		Run("tap t_003_003", "wait 1.5");   // bought but not walkable: its name and description slide back in, without buttons
		Assert.Equal(443, GameObject.Find("panel_tileInfo").transform.localPosition.x, 1);
		Assert.Contains("panel_tileInfo/lb_tileName = \"Asteroids\"", Shown());
		Assert.False(Host.Find("panel_tileInfo/btn_move").activeSelf);

		Run("tap t_000_000", "wait 1");   // the player's own tile: no path, the enter button
		// A tap on the tile the player stands on leaves the path empty, so no move cost is shown.
		Assert.Empty(Object.FindObjectOfType<J.PathFinder>().finalPath);
		Assert.True(GameObject.Find("btn_enter").activeSelf);
		Assert.DoesNotContain("indicator_move", Shown());
	}

	[Fact]
	public void MovingWalksThePathSpendsApSavesThePlaceAndApComesBack()
	{
		Start();
		WalkTo("t_004_000");
		Assert.Equal(T("t_004_000").transform.position.x, Icon.x, 1);
		// The two-step walk to the Arena costs 2 of the 10 starting points, leaving 8, and both
		// the place and the points are saved.
		Assert.Equal(8, U.actionPoint);
		Assert.Contains("\"tileNameBelowPlayer\":\"004_000\"", PlayerPrefs.GetString("cynotiaUserS"));
		Assert.Contains("\"actionPoint\":8", PlayerPrefs.GetString("cynotiaUserS"));

		// Pushing the next recovery time 31 s into the past makes points due; a second of frames
		// later the test expects both spent points back, 8 to 10.
		U.nextApArchiveTime = J.Methods.now - 31;   // as if 31 more seconds had passed since the walk
		Run("wait 1.1");
		Assert.Equal(10, U.actionPoint);
	}

	[Fact]
	public void TooFewActionPointsRefuseTheWalk()
	{
		Start();
		U.actionPoint = 1;
		// With only 1 point and the next one 30 s away, no point comes back during the test, so
		// the 2-point walk must be refused.
		U.nextApArchiveTime = J.Methods.now + 30;   // the next point is 30 s away
		Run("tap t_004_000", "wait 1", "click btn_move");
		Assert.Contains("lb_msg = \"Short AP\"", Shown());
		// The icon is still on the Outpost at x 0, compared to two decimal places.
		Assert.Equal(0, Icon.x, 2);
		Assert.Equal(1, U.actionPoint);
	}

	[Fact]
	public void BuyingATilePaysItsPriceRefreshesNeighboursAndSavesAllTiles()
	{
		Start();
		Run("tap t_001_003");
		Assert.Contains("indicator_buy/lb_price = \"800\"", Shown());
		Assert.Equal("icon_gold", GameObject.Find("uiTex_goldOrCash").GetComponent<UITexture>().mainTexture.name);
		Assert.False(T("t_000_006").canPurchase);

		Run("click indicator_buy/btn", "wait 0.5");
		// Nebula's 800 gold comes out of the starting 1000, leaving 200.
		Assert.Equal(200, U.gold);
		Assert.True(T("t_001_003").stage.s.isPurchased);
		// Buying Nebula is what makes the Dark zone behind it buyable, and its price label is
		// refreshed to match.
		Assert.True(T("t_000_006").canPurchase);
		Assert.Contains("t_000_006/icon_gold/text_costGold = \"800\"", Shown());
		Assert.Contains("001_003/True", Saved);
		// Nine saved entries, one for each tile of the map.
		Assert.Equal(9, PlayerPrefsX.GetStringArray("cynotia_tile").Length);
	}

	[Fact]
	public void BuyingRefusesWhenShortEvenAfterTappingATileThatCannotBeBought()
	{
		Start();
		// Crystal moon costs 20 cash while the player has 10, so the buy is refused.
		Run("tap t_005_003", "click indicator_buy/btn");
		Assert.Contains("lb_msg = \"Not enough cash\"", Shown());
		// Far star cannot be bought (gold price): the buy indicator stays on Crystal moon, and its cash price still counts (P2-21).
		Run("tap t_004_006", "click indicator_buy/btn");
		Assert.Contains("lb_msg = \"Not enough cash\"", Shown());
		// The buy indicator still shows Crystal moon's price of 20, since the tap on Far star did
		// not move it.
		Assert.Contains("indicator_buy/lb_price = \"20\"", Shown());
		Assert.False(T("t_005_003").stage.s.isPurchased);
		Assert.Equal(10, U.cash);
		Assert.Equal(1000, U.gold);
	}

	[Fact]
	public void UpgradesCostGoldAndTheCountdownShowsAfterEntering()
	{
		Start();
		// The two upgrades raise the time limit from 03 : 00 to 03 : 10 and cut the trial interval
		// to 09 : 30, and together cost 200 of the 1000 gold.
		Run("tap t_000_000", "wait 1", "click btn_upgradeMissionTimeLimit", "click btn_upgradeTrialInterval");
		Assert.Contains("lb_missionTimeLimit = \"03 : 10\"", Shown());
		Assert.Contains("lb_trialInterval = \"09 : 30\"", Shown());
		Assert.Equal(800, U.gold);
		// Saved as tile/purchased/last play time/time limit/trial interval: the play time is still
		// 0, and 190 s and 570 s match the labels above.
		Assert.Contains("000_000/True/0/190/570", Saved);

		Run("click btn_enter", "wait 1", "load cynotia_2_lobby", "wait 1", "tap t_000_000", "wait 1");
		// Entering stamps the play time, so after the reload the countdown starts from the 570 s
		// interval and a few seconds later reads 09 : 2x.
		Assert.Matches("panel_tileInfo/lb_leftTimeForNextTrial = \"09 : 2\\d\"", Shown());
		Assert.Matches("t_000_000/timer/text_leftTime = \"09 : 2\\d\"", Shown());
		// Only a few seconds of the 570 s interval have passed, so the bar is still above 0.9 of
		// its full width.
		Assert.InRange(GameObject.Find("leftTimeSlideBar").transform.localScale.x, 0.9f, 1f);
	}

	[Fact]
	public void UpgradingIsRefusedWhenShortOfGold()
	{
		Start();
		U.gold = 50;
		Run("tap t_000_000", "wait 1", "click btn_upgradeMissionTimeLimit");
		Assert.Contains("lb_msg = \"Not enough gold\"", Shown());
		Assert.Contains("lb_missionTimeLimit = \"03 : 00\"", Shown());
		// The refused upgrade leaves the limit at 180 s, the 03 : 00 shown above.
		Assert.Equal(180, T("t_000_000").stage.timeLimit);
	}

	[Theory]
	[InlineData("t_000_000", "cynotia_stage1")]
	[InlineData("t_002_000", "cynotia_3_workShop")]
	[InlineData("t_004_000", "cynotia_2_lobby")]
	public void EnteringStampsThePlayTimeSavesAndRunsTheTileAction(string tile, string scene)
	{
		Start();
		// The Outpost is the start tile, so it only needs selecting; the others are walked to
		// first.
		if (tile != "t_000_000") WalkTo(tile);
		else Run("tap " + tile, "wait 1");
		var stage = T(tile).stage;
		Run("click btn_enter");
		// The stamp must fall within the last five seconds of the test clock.
		Assert.InRange(stage.s.lastPlayTime, J.Methods.now - 5, J.Methods.now);
		// The round-trip R format with the invariant culture gives the exact text the save holds
		// for the stamp.
		Assert.Contains(tile.Substring(2) + "/True/" + stage.s.lastPlayTime.ToString("R", System.Globalization.CultureInfo.InvariantCulture), Saved);
		Run("wait 1");
		// The multiplay tile stays in the lobby scene and opens a popup instead of loading another
		// scene.
		Assert.Equal(scene, Application.loadedLevelName);
		if (tile == "t_000_000") Assert.Same(stage, User.ins.selectedStage);
		if (tile == "t_004_000")   // the multiplay tile opens the room list for its stage
		{
			Assert.Contains("popup: UI Root/JPopup/popup_roomList", Shown());
			Assert.Same(stage, Object.FindObjectOfType<PopupRoomList>().stage);
		}
	}

	[Fact]
	public void TilesAndThePlayersPlaceAreRestoredAfterARestart()
	{
		Start();
		Run("tap t_001_003", "click indicator_buy/btn", "wait 0.5", "tap t_000_000");
		WalkTo("t_001_003");

		// A second Start reloads the lobby while keeping what was saved, which stands for a
		// restart of the game.
		Start();
		Assert.True(T("t_001_003").stage.s.isPurchased);
		Assert.True(T("t_000_006").canPurchase);
		// The icon stands on Nebula's position after the restart.
		Assert.Equal(new Vector3(0.45f, 0.05f, 0.81f), Icon);
		Assert.Same(T("t_001_003"), Object.FindObjectOfType<SingleLobbyManager>().startTile);
		// The walk to Nebula is one step, so 1 of the 10 points is spent, leaving 9.
		Assert.Equal(9, U.actionPoint);
		// 1000 gold less Nebula's 800.
		Assert.Equal(200, U.gold);
		Run("wait 1");
		Assert.Contains("panel_tileInfo/lb_tileName = \"Nebula\"", Shown());
		Assert.True(GameObject.Find("btn_enter").activeSelf);
	}
}
