/*
 * Plays the single-player stage offline through scripted input: the countdown, flight and boost,
 * the clock, failure by timeout or by the ship's destruction, a fixed winning run, and pause.
 * Host.Start loads the scene. Run feeds waits, input axes, clicks and slider values. Labels are
 * found by path under Host, and gold and kills are read from Cynotia.User.ins. MultiTests reuses
 * WinByPlay in the stage reached from the lobby, so the win script must hold there as well.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests : TestBase
{
	static GameObject At(string path) => Host.Find(path);
	static UILabel Lb(string path) => At(path).GetComponent<UILabel>();
	static Cynotia.JSpaceshipMovement Move => Object.FindObjectOfType<Cynotia.JSpaceshipMovement>();
	/// <summary>
	/// Ends with a slash so child names can be appended; TrimEnd('/') gives the popup object
	/// itself.
	/// </summary>
	const string Result = "UI Root/JPopup/popup_gameReslut/";

	[Fact]
	public void StartGoesOfflineCountsDownBuildsTheShipAndRunsTheClock()
	{
		Host.Start("cynotia_stage1");
		// The stage turns on offline mode and enters a local room, so the networked ship code runs
		// without a server.
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
		Assert.Equal("Guest", PhotonNetwork.player.name);
		Assert.Equal("blue", PhotonNetwork.player.customProperties["team"]);
		Assert.Equal(1, PhotonNetwork.player.customProperties["lv"]);
		Assert.Contains("Stage 1: the outer belt", Shown());
		// The countdown starts at 3 with both control roots hidden and canControl false; they
		// switch on only when the countdown ends.
		Assert.Equal("3", Lb("lb_count").text);
		Assert.False(At("root_controlUi").activeInHierarchy || At("root_attackUi").activeInHierarchy);
		var ship = At("player").GetComponentInChildren<Cynotia.SpaceShip>();
		Assert.Equal("Falcon", ship.s.name);
		Assert.Equal(8, ship.gameObject.layer);
		Assert.False(Move.canControl);

		Run("wait 3.5");
		Assert.True(Move.canControl && At("root_controlUi").activeSelf && At("btn_fire").activeInHierarchy);
		Assert.Equal("Mission 1", Lb("popup_inGameObjective/lb_title").text);
		Assert.Equal("00 : 59", Lb("lb_leftTime").text);
		Run("wait 10");
		// Ten more seconds take the clock from 59 to 49, one step for each second of play.
		Assert.Equal("00 : 49", Lb("lb_leftTime").text);
	}

	[Fact]
	public void FlyingFollowsSticksAndThrottleAndBoostRefillsAfterAPause()
	{
		Host.Start("cynotia_stage1");
		Run("wait 11");
		var cam = At("player/camRig/Camera").GetComponent<Camera>();
		var engine = Move.ship.engine;
		float yaw = At("player").transform.eulerAngles.y;
		Assert.Equal(60, cam.fieldOfView, 1);

		// The zoom scrollbar works as the throttle, and a value of 1 starts boost. The horizontal
		// axis rolls the body, mouse X turns the ship, and the field of view widens to between 80
		// and 100.
		Run("set scrollBar_zoom 1", "axis Horizontal 1", "axis Mouse X 0.3", "wait 3");
		Assert.True(Move.isOnBoost);
		Assert.InRange(engine.boostEnergy, 0.1f, 29);
		Assert.NotEqual(yaw, At("player").transform.eulerAngles.y, 1);
		Assert.NotEqual(0, Move.shipBodyRoot.localEulerAngles.z, 1);
		Assert.InRange(cam.fieldOfView, 80, 100);
		Assert.NotEqual(Quaternion.identity, cam.transform.localRotation);
		Assert.Equal(10, engine.r.jet_main.emissionRate);
		Assert.True(engine.r.audio_engine.isPlaying);
		Assert.InRange(engine.r.audio_engine.pitch, 0.4f, 0.5f);
		var trail = At("trailL").GetComponent<TronTrail>();
		// Trail alpha is Mathf.Clamp01(speedForward * 0.003); at a forward speed of 200 it is 0.6,
		// and from about 334 up it is capped at 1.
		Assert.Equal(Mathf.Clamp01(Move.speedForward * 0.003f), trail.alpha, 2);

		float spent = engine.boostEnergy;
		Run("set scrollBar_zoom 0.5", "axis Horizontal 0", "axis Mouse X 0", "wait 2");
		Assert.False(Move.isOnBoost);
		// With boost off, the energy holds for the first 2 seconds and then rises by more than 3
		// over the next 3, so refilling waits for a pause.
		Assert.Equal(spent, engine.boostEnergy, 1);
		Run("wait 3");
		Assert.True(engine.boostEnergy > spent + 3);
	}

	[Fact]
	public void BoostRunDryPullsTheThrottleBackTo08()
	{
		Host.Start("cynotia_stage1");
		Run("wait 4", "set scrollBar_zoom 1", "wait 9");
		// Full throttle held for 9 seconds runs boost dry, and the throttle is set back to 0.8.
		Assert.Equal(0.8f, At("scrollBar_zoom").GetComponent<UIScrollBar>().value, 2);
		Assert.False(Move.isOnBoost);
	}

	[Fact]
	public void TimeOutOfTheLobbysStageShowsFailureWithTheRoundsGoldAndOkReturnsToTheLobby()
	{
		Host.Start("cynotia_2_lobby");
		// A stage with a 10-second limit is chosen and loaded as if from the lobby, so OK on the
		// result returns there.
		Cynotia.User.ins.selectedStage = new Cynotia.Stage { timeLimit = 10, s1 = new Cynotia.Stage.S1 { sceneName = "cynotia_stage1" } };
		Run("load cynotia_stage1", "wait 3.5");
		Assert.Equal("00 : 09", Lb("lb_leftTime").text);
		Cynotia.User.ins.ChangeGold(5, null);   // gold picked up this round
		Run("wait 9");
		// The clock has run out by now, but the result is not yet shown; it appears within 4 more
		// seconds.
		Assert.False(At(Result.TrimEnd('/')).activeSelf);
		Run("wait 4");
		Assert.Equal("Mission Failure", Lb(Result + "lb_title").text);
		Run("wait 3");
		Assert.Equal("in Mission : 5", Lb(Result + "lb_achievedGold").text);
		// On failure there is no bonus, so the total equals the 5 gold picked up.
		Assert.Equal("Total : 5", Lb(Result + "lb_totalGold").text);
		Run("click " + Result + "btn_ok", "wait 1");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
		Assert.False(PhotonNetwork.offlineMode);   // the lobby connects
		Assert.Null(PhotonNetwork.player.customProperties["team"]);
	}

	[Fact]
	public void ShipDestroyedEndsTheRoundInFailure()
	{
		Host.Start("cynotia_stage1");
		Cynotia.User.ins.selectedStage.timeLimit = 20;
		Run("wait 4");
		Cynotia.User.ins.ChangeGold(3, null);   // gold picked up this round
		Move.ship.GetComponent<J.Destroyable>().ApplyDmg(new J.DamageInfo(Vector3.forward, 1000));   // an enemy's hit
		Run("wait 1");
		// The destruction posts a chat line, removes the ship and hides the attack UI. The failure
		// result follows within 8 seconds.
		Assert.Contains("destroyed", Lb("lb_textList").text);
		Assert.False(Move.ship);
		Assert.False(At("root_attackUi").activeSelf);
		Run("wait 8");
		Assert.Equal("Mission Failure", Lb(Result + "lb_title").text);
		Assert.Equal("in Mission : 3", Lb(Result + "lb_achievedGold").text);
		Assert.False(Move.enabled);
		Run("wait 12");   // the time limit passes: the result is not shown a second time
		Assert.Single(JPopup.instance.audio.played, "game_result");
	}

	// Turned 20 degrees left to the line of the eight-legs and the raider (the turret, in range, keeps the guns firing), back to
	// the turret, then on into the red beans.
	internal static readonly string[] WinByPlay = { "wait 4", "axis Mouse X -0.03", "wait 0.9", "axis Mouse X 0", "click btn_fire", "wait 27",
		"axis Mouse X 0.03", "wait 0.9", "axis Mouse X 0", "wait 10", "set scrollBar_zoom 1", "wait 14" };

	[Fact]
	public void MissionWonByPlayEndsInSuccessWithBonus()
	{
		Host.Start("cynotia_stage1");
		int gold = Cynotia.User.ins.s.gold;
		Run(WinByPlay);
		Assert.Equal(gold + 6 + 50, Cynotia.User.ins.s.gold);   // the three kills' prizes and the bonus
		Run("wait 10");
		Assert.Equal("Mission Success", Lb(Result + "lb_title").text);
		// The mission line counts 6, and the 50 bonus is shown on its own line.
		Assert.Equal("in Mission : 6", Lb(Result + "lb_achievedGold").text);
		Assert.Equal("Success Bonus : 50", Lb(Result + "lb_bonusGold").text);
	}

	[Fact]
	public void EscapePausesNoResumesYesLeavesOfflineModeForTheLobby()
	{
		Host.Start("cynotia_stage1");
		Run("wait 5", "key Escape");
		// Escape sets timeScale to 0, so the clock label stays the same across the 2-second wait.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Are you sure to quit?", Lb("popup_yesOrNo/lb_msg").text);
		string left = Lb("lb_leftTime").text;
		Run("wait 2");
		Assert.Equal(left, Lb("lb_leftTime").text);
		Run("click popup_yesOrNo/btn_no", "wait 0.6");   // the popup slides out, then goes
		Assert.Equal(1, Time.timeScale);
		Assert.False(At("popup_yesOrNo").activeSelf);

		// A second Escape closes the quit popup that the first one opened, and time runs again.
		Run("key Escape", "key Escape");
		Assert.Equal(1, Time.timeScale);
		Run("key Escape", "click popup_yesOrNo/btn_yes", "wait 1");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Null(PhotonNetwork.player.customProperties["team"]);
	}
}
