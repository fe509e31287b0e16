/*
 * Tests the title scene and the services the scenes share: the fade with a tip and music on scene
 * changes, the saved profile and options, the store link, per-scene ads, pause on Android, the
 * popup stack and message UI. Several tests edit a JSceneManager sceneInfos entry through Info
 * before a load, to give a scene the music, banner or interstitial setting they need. Printed
 * captures console output for calls that only log, such as score submission and opening a URL.
 * Host.Start restarts from the saved prefs, so a Save followed by Host.Start checks persistence.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The space-ship title: start-up and scene changes, sign-in and profile, options, store link, messages and popups.</summary>
public class TitleTests : TestBase
{
	static AudioSource Music => App.ins.GetComponent<AudioSource>();
	static JSceneManager.SceneInfo Info(string scene) => JSceneManager.instance.sceneInfos.Find(i => i.sceneName == scene);
	static AndroidAdMobController Ads => SA_Singleton<AndroidAdMobController>.instance;

	/// <summary>Runs the commands with standard output captured; returns what was printed.</summary>
	string Printed(params string[] lines)
	{
		// The old Console.Out is put back in finally, so a throwing command cannot leave later
		// output captured.
		var was = Console.Out; var w = new StringWriter();
		Console.SetOut(w);
		try { Run(lines); } finally { Console.SetOut(was); }
		return w.ToString();
	}

	// ---- one test a job ----

	[Fact]
	public void StartUpFadesToTheLobbyWithATipAndItsMusic()
	{
		// Starts on Windows in Korean, so the start button shows its Korean label and the title
		// music plays at volume 0.6.
		Host.Start("cynotia_1_title", RuntimePlatform.WindowsPlayer, SystemLanguage.Korean);
		Assert.Equal("시작", Text("btn_start/Label"));
		Assert.Equal(("bgm_title", 0.6f), (Music.clip.name, Music.volume));

		Run("wait 1", "click btn_start", "wait 0.3");
		string tip = Text("Panel_fadeScreen(Clone)/Sprite_fadeScreen/Label_explain");
		// The fade's tip must be one of the loading messages' Korean texts; Single throws if a
		// message has no Korean entry or more than one.
		Assert.Contains(tip, App.ins.loadingMsgs.Select(m => m.msgs.Single(d => d.locale == App.Locale.Kor).text));
		Run("wait 0.5");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
		// The fade panel outlives the load, so the same tip is still shown in the lobby.
		Assert.Equal(tip, Text("Panel_fadeScreen(Clone)/Sprite_fadeScreen/Label_explain"));
		Assert.Equal("bgm_lobby", Music.clip.name);
		Assert.Empty(PlayerLoop.Errors);

		Cynotia.User.ins.s1.myShips[0].name = "Saved";
		Cynotia.User.ins.Save();
		Host.Start("cynotia_1_title");
		// After the restart the saved ship list has exactly one ship, the renamed one.
		Assert.Equal("Saved", Cynotia.User.ins.s1.myShips.Single().name);
	}

	[Fact]
	public void NicknameChangeIsSavedAndShownSignedOutWhileRankingSubmitsKills()
	{
		Host.Start("cynotia_1_title");
		Assert.Equal("Guest", Text("UserInfo/lb_nick"));
		Assert.Equal("Player", Cynotia.User.ins.s.userName);

		Run("click btn_changeNick", "set popup_textField/input Ace Of Spades!! 12345678", "click popup_textField/btn_ok", "wait 0.6");
		// Traced: "Ace Of Spades!! 12345678" loses its spaces and punctuation and is lowercased to
		// "aceofspades12345678", 19 characters, which is cut to "aceofspades12345".
		Assert.Equal("aceofspades12345", Cynotia.User.ins.s.userName);   // 16 characters of lowercase letters and digits
		Assert.Equal("aceofspades12345", Text("UserInfo/lb_nick"));
		Assert.False(Host.Find("popup_textField").activeSelf);
		Assert.Contains("aceofspades12345", File.ReadAllText(prefsPath));

		Cynotia.User.ins.s.kills = 7;
		string log = Printed("click btn_ranking");
		// Score submission is only logged, so the captured output must contain both the submitted
		// score and the callback name.
		Assert.Contains("score 7 submitted", log);
		Assert.Contains("onScoreSubmited", log);

		Host.Start("cynotia_1_title");
		Assert.Equal("aceofspades12345", Text("UserInfo/lb_nick"));
		Run("load cynotia_1_title");
		// A fresh start shows the saved nick, while a scene load within the same run shows Player;
		// the test pins both.
		Assert.Equal("Player", Text("UserInfo/lb_nick"));
	}

	[Fact]
	public void OptionSaveKeepsTheLookAcrossStartsAndCloseDoesNot()
	{
		Host.Start("cynotia_1_title");
		Run("click btn_option");
		// The look speed slider starts at 0.5 before any save.
		Assert.Equal(0.5f, Get<UISlider>("slider_lookSpeed").value);
		Run("set slider_lookSpeed 1", "set slider_lookSmooth 0.2", "click popup_option/btn_save", "wait 0.6");
		Assert.False(Host.Find("popup_option").activeSelf);

		Host.Start("cynotia_1_title");
		Run("click btn_option");
		Assert.Equal(0.2f, Get<UISlider>("slider_lookSmooth").value);
		Run("set slider_lookSmooth 0.4", "click popup_option/btn_save", "wait 0.6");   // the look speed slider, untouched, keeps the saved 1
		Assert.Equal((1f, 0.4f), (Cynotia.User.ins.s.option.lookSpeed, Cynotia.User.ins.s.option.lookSmooth));
		Run("click btn_option", "set slider_lookSpeed 0.1", "click popup_option/btn_close");
		// Close throws away the slider change, so the saved look speed stays 1.
		Assert.Equal(1f, Cynotia.User.ins.s.option.lookSpeed);
	}

	[Fact]
	public void StoreButtonOpensTheMarket()
	{
		Host.Start("cynotia_1_title");
		Assert.Contains("OpenURL: market://details?id=com.jgames.cynotia", Printed("click btn_store"));
	}

	[Fact]
	public void PopupsStackUnderOneMaskAndCloseNewestFirst()
	{
		Host.Start("cynotia_1_title");
		var mask = Get<UIPanel>("panel_mask");
		Run("click btn_option");
		Assert.Equal(24, mask.depth);
		Run("click btn_changeNick");
		// The mask's depth follows the top popup: 24 under the options popup and 21 once the text
		// field popup is above it. The active list keeps the oldest popup first.
		Assert.Equal(21, mask.depth);
		Assert.Equal(new[] { "popup_option", "popup_textField" }, JPopup.instance.activePopups.Select(p => p.name));

		Run("set popup_textField/input Nope", "click popup_textField/btn_no");
		Assert.Equal("Player", Cynotia.User.ins.s.userName);
		// No keeps the old name. Closing the newest popup puts the mask back at 24, and closing
		// the last one hides the mask.
		Assert.Equal(24, mask.depth);
		Run("click popup_option/btn_close");
		Assert.False(mask.gameObject.activeSelf);

		Time.timeScale = 0;   // a popup shown while the game is paused still slides all the way in
		Run("wait 0.6", "click btn_option", "wait 0.6");
		Assert.Equal(0f, Host.Find("popup_option").transform.localPosition.y, 1);
	}

	// ---- rules the jobs rest on ----

	[Fact]
	public void MusicKeepsASharedTrackFadingItsVolumeAndFadesOutInAnUnlistedScene()
	{
		Host.Start("cynotia_1_title");
		// The lobby is given the title's own clip, so the music is not restarted and only its
		// volume moves to 0.3.
		Info("cynotia_2_lobby").bgmClip = Music.clip;
		Info("cynotia_2_lobby").bgmVolume = 0.3f;
		Run("load cynotia_2_lobby", "wait 1");
		Assert.Equal(1, Music.played.Count);
		Assert.Equal(0.3f, Music.volume, 3);

		// With the title removed from the list, its load fades the music out: between 0.05 and
		// 0.25 after 1 second, and 0 after 2.1 seconds.
		JSceneManager.instance.sceneInfos.Remove(Info("cynotia_1_title"));
		Run("load cynotia_1_title", "wait 1");
		Assert.InRange(Music.volume, 0.05f, 0.25f);
		Run("wait 1.1");
		Assert.Equal(0, Music.volume, 3);
	}

	[Fact]
	public void AndroidBannerIsKeptRemadeOrRemovedAsEachSceneSays()
	{
		Host.Start("cynotia_1_title", RuntimePlatform.Android);
		// Each banner entry is a number followed by the anchor. The lobby keeps entry 1, a changed
		// anchor makes entry 2, and hasBanner false removes the banner.
		Assert.Equal(new[] { "1 LowerCenter" }, Ads.bannersOnScreen);
		Run("click btn_start", "wait 1");
		Assert.Equal(new[] { "1 LowerCenter" }, Ads.bannersOnScreen);

		Info("cynotia_1_title").bannerAnchor = TextAnchor.UpperCenter;
		Run("load cynotia_1_title");
		Assert.Equal(new[] { "2 UpperCenter" }, Ads.bannersOnScreen);
		Info("cynotia_2_lobby").hasBanner = false;
		Run("load cynotia_2_lobby");
		Assert.Empty(Ads.bannersOnScreen);
		Assert.Equal(0, Ads.interstitialsStarted);
	}

	[Fact]
	public void AndroidInterstitialOnSceneStartUnlessAdsAreRemoved()
	{
		Host.Start("cynotia_1_title", RuntimePlatform.Android);
		Info("cynotia_2_lobby").hasInterstisialAdsOnSceneStart = true;
		Run("click btn_start", "wait 1");
		Assert.Equal(1, Ads.interstitialsStarted);
		// The interstitial counts once, and the open flag is false again one second later.
		Assert.False(JSceneManager.instance.isInterstisialAdsOpen);

		// With ads removed, loading a scene that asks for an interstitial shows none, so the count
		// stays 1.
		Cynotia.User.ins.s.isAdRemoved = true;
		Run("load cynotia_2_lobby");
		Assert.Equal(1, Ads.interstitialsStarted);
	}

	[Fact]
	public void AndroidPauseKeepsPhotonOnlyAfterABannerTouch()
	{
		// At (1200, 700) a touch counts as a banner click and keeps Photon connected through a
		// pause; at (640, 20) it does not. In both cases, a second pause without a new touch
		// disconnects, so one click covers only one pause.
		foreach (var (x, y, kept) in new[] { (1200f, 700f, true), (640f, 20f, false) })
		{
			Host.Start("cynotia_1_title", RuntimePlatform.Android);
			PhotonNetwork.ConnectToBestCloudServer("1.0");
			Run("touch " + x + " " + y);
			Assert.Equal(kept, JSceneManager.instance.isBannerClicked);
			Run("pause on");
			Assert.Equal(kept, PhotonNetwork.connected);
			Run("pause off", "pause on");   // back in the app, then leaving it without a touch
			Assert.False(PhotonNetwork.connected);
		}
	}

	[Fact]
	public void SignedOutProfileShowsTheIconFetchedFromTheSavedUrl()
	{
		Host.Start("cynotia_1_title");
		Assert.Null(Get<UITexture>("tex_userIcon").mainTexture);
		// A 3 by 2 PNG written beside the prefs file is saved as a file URI. The file is deleted
		// after the restart, showing that the icon was already loaded; pixel (0, 1) was never set
		// and reads white.
		string png = Path.ChangeExtension(prefsPath, ".png");
		var src = new Texture2D(3, 2);
		src.SetPixel(0, 0, Color.red);
		File.WriteAllBytes(png, src.EncodeToPNG());
		Cynotia.User.ins.s.userIconUrl = new Uri(png).AbsoluteUri;
		Cynotia.User.ins.Save();
		Host.Start("cynotia_1_title");
		File.Delete(png);
		var icon = (Texture2D)Get<UITexture>("tex_userIcon").mainTexture;
		Assert.Equal((3, 2, Color.red, Color.white), (icon.width, icon.height, icon.GetPixel(0, 0), icon.GetPixel(0, 1)));
	}

	[Fact]
	public void ShooterSceneLoadsReadTheShootersOwnNoAdsFlag()
	{
		// The shooter's scenes read TpsUser's own no-ads flag, so the lobby's interstitial is
		// skipped and no errors are logged.
		Host.Start("1_title", RuntimePlatform.Android);
		TpsUser.ins.isRemoveAds = true;
		Info("2_lobby").hasInterstisialAdsOnSceneStart = true;
		Run("click btn_start", "wait 1");
		Assert.Equal("2_lobby", Application.loadedLevelName);
		Assert.Equal("bgm_lobby", Music.clip.name);
		Assert.Equal(0, Ads.interstitialsStarted);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void OkAndYesNoPopupsRunTheirActionThenClose()
	{
		Host.Start("cynotia_1_title");
		int ok = 0, yes = 0, no = 0;
		JPopup.instance.ShowPopupOk("Sorry", "Now only TDM mode available.", () => ok++);
		Assert.Equal("Now only TDM mode available.", Text("popup_ok/lb_msg"));
		Run("click popup_ok/btn_ok");
		JPopup.instance.ShowPopupYesNo("No Room", "Do you want to make one?", () => yes++, () => no++);
		Run("click popup_yesOrNo/btn_no");
		// OK runs its action once, No runs only the no action, and once both popups have closed
		// the mask is hidden.
		Assert.Equal((1, 0, 1), (ok, yes, no));
		Assert.Empty(JPopup.instance.activePopups);
		Assert.False(Host.Find("panel_mask").activeSelf);
	}

	[Fact]
	public void ListPopupRowRunsItsActionWithItsValuesAndTheListIsDestroyed()
	{
		Host.Start("cynotia_1_title");
		object[] got = null;
		Action<object[]> pick = v => got = v;
		// Names, values and actions are matched by index, so the second row passes { 1 } to its
		// action.
		JPopup.instance.ShowPopupList("Ships", new[] { "Falcon", "Raven" }, new[] { new object[] { 0 }, new object[] { 1 } }, new[] { pick, pick });
		var rows = Host.Find("popup_list(Clone)").GetComponentsInChildren<JUiPopupListItem>();
		Assert.Equal(new[] { "Falcon", "Raven" }, rows.Select(r => r.lb_itemName.text));
		Assert.Equal(740, Get<UISprite>("popup_list(Clone)/spr_bg").width);

		UICamera.Click(rows[1].btn_select);
		Assert.Equal(1, got[0]);
		Run("wait 0.6");
		Assert.Null(Host.Find("popup_list(Clone)"));
		Assert.False(Host.Find("panel_mask").activeSelf);

		// A row made through the picture overload has no action: its click only closes the list.
		JPopup.instance.ShowPopupList("Pilots", new string[0], new object[0][], new Action<object[]>[0]);
		var list = Get<JUiPopupList>("popup_list(Clone)");
		// A row built by hand with Init and a null action must close the list on click without
		// logging an error.
		var row = UnityEngine.Object.Instantiate(list.p_listItem).GetComponent<JUiPopupListItem>();
		row.transform.parent = list.transform.FindChild("Scroll View");
		row.Init(list, "Ace", null);
		UICamera.Click(row.btn_select);
		Run("wait 0.6");
		Assert.Empty(PlayerLoop.Errors);
		Assert.Null(Host.Find("popup_list(Clone)"));
	}

	[Fact]
	public void GameResultCountsTheGoldUpAndOkGoesToTheLobby()
	{
		Host.Start("cynotia_1_title");
		// Shows a successful result with 3 mission gold and a bonus of 2, so the total counts up
		// to 3 + 2 = 5.
		JPopup.instance.ShowGameResult(0.5f, true, 3, 2);
		Run("wait 1");
		Assert.Equal("Mission Success", Text("popup_gameReslut/lb_title"));
		Run("wait 2");
		Assert.Equal("in Mission : 3", Text("popup_gameReslut/lb_achievedGold"));
		Assert.Equal("Success Bonus : 2", Text("popup_gameReslut/lb_bonusGold"));
		Assert.Equal("Total : 5", Text("popup_gameReslut/lb_totalGold"));
		Run("click popup_gameReslut/btn_ok", "wait 1");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
	}

	[Fact]
	public void ObjectivePopupShrinksIntoTheHud()
	{
		Host.Start("cynotia_1_title");
		JPopup.instance.ShowInGameObjective("Destroy the base", "3 left");
		Run("wait 1");
		Assert.Equal("3 left", Text("popup_inGameObjective/lb_msg"));
		Run("wait 3");
		Assert.False(Host.Find("popup_inGameObjective").activeSelf);
		Assert.Equal(("Destroy the base", "3 left"), (Text("popup_objectiveHud/lb_title"), Text("popup_objectiveHud/lb_msg")));
		// After about 4 seconds the objective popup closes and its texts move into the HUD, placed
		// at x = -620.
		Assert.Equal(-620, Host.Find("popup_objectiveHud").transform.localPosition.x, 1);
	}

	[Fact]
	public void JUiMessagesShowThenGo()
	{
		Host.Start("cynotia_1_title");
		var ui = JUi.instance;
		ui.ShowTextList("Raven destroyed Falcon.");
		ui.PopMessage(JUi.MsgType.Error, "Not enough gold", 1);
		ui.PopInGameMessage("Head Shot!", 1);
		ui.ShowWarning("Warning", "Missile");
		// All four kinds of message are shown together. After half a second each is visible, and
		// the lower game message has full alpha.
		Run("wait 0.5");
		Assert.Contains("Raven destroyed Falcon.", Text("lb_textList"));
		Assert.Equal("Not enough gold", Text("centerMsg/lb_msg"));
		Assert.Equal(("Warning", "Missile"), (Text("lb_warningTitle"), Text("lb_warningMsg")));
		Assert.Equal(1, Get<UILabel>("lb_gameMsg_lower").alpha);

		ui.HideWaring();
		Run("wait 1.5");
		Assert.False(Host.Find("centerMsg").activeSelf);
		Assert.Equal(0, Get<UILabel>("lb_gameMsg_lower").alpha);
		Assert.False(Get<UIWidget>("toast_warning").enabled);
		Run("wait 2.5");
		// The timed messages are gone 2 seconds after they appeared, and the text list hides after
		// 4.5 seconds in all.
		Assert.False(Host.Find("textListRoot").activeSelf);

		ui.Show_msg("Now connecting to game lobby...");
		Run("wait 0.2");
		Assert.Equal("Now connecting to game lobby...", Text("centerMsg/lb_msg"));
		// Show_msg has no duration: the message stays until Hide_msg, which hides it at once
		// without a wait.
		ui.Hide_msg();
		Assert.False(Host.Find("centerMsg").activeSelf);
	}
}
