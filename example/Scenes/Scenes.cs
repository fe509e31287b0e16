/*
 * Holds the registry of scene names and builders, and the shared pieces both games build. Register
 * clears Names and then pairs each name with its builder through Add, which also hands the builder
 * to PlayerLoop. CynotiaBase and TpsBase each create the App object (with JSceneManager, a scene
 * list and loading tips) and a user object with starting data, then call Ui to build the main
 * camera and the UI root holding JUi and JPopup. Ships, the fade panel and the popup list are
 * built once and cached in static fields, and rebuilt only when a cached object has been
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Build;
using SceneInfo = JSceneManager.SceneInfo;

// Scene registry, and the pieces every scene of a game holds (persistent objects, UI root, JUi, JPopup) plus shared prefabs.
public static partial class Scenes
{
	/// <summary>
	/// Scene names in registration order. Register clears the list first, so calling it again does
	/// not duplicate entries.
	/// </summary>
	public static readonly List<string> Names = new List<string>();

	/// <summary>Registers every scene builder (PlayerLoop.Reset clears them, so call this after each Reset).
	/// Prefabs the code loads from Resources are registered (Build.Prefab) inside the builders of the scenes that load them,
	/// like every prefab here, so that their scripts never wake.</summary>
	public static void Register()
	{
		Names.Clear();
		// Each scene name is paired with the builder that creates its objects.
		Add("cynotia_1_title", Cynotia1Title);
		Add("cynotia_2_lobby", CynotiaLobby);
		Add("cynotia_stage1", CynotiaStage);
		Add("cynotia_3_workShop", CynotiaWorkShop);
		Add("cynotia_multi1", CynotiaMultiStage);
		Add("1_title", Title1);
		Add("2_lobby", Tps2Lobby);
		Add("3_locker", Tps3Locker);
		Add("dust", Dust);
		Add("dust_single", DustSingle);
		Add("misc_sandbox", MiscSandbox);
	}

	/// <summary>
	/// Records the name and registers the builder with PlayerLoop in one step, so Names always
	/// matches what was registered.
	/// </summary>
	static void Add(string name, Action build)
	{
		Names.Add(name);
		PlayerLoop.RegisterScene(name, build);
	}

	// ---- space-ship game ----

	/// <summary>App (+JSceneManager), Cynotia.User, main camera, UI Root with JUi and JPopup. Returns the UI Root.</summary>
	static Transform CynotiaBase(string lobby)
	{
		// Only the title, lobby and workshop get background music and banners here. The stage
		// scenes are not in this list.
		AppObject("cynotia", new List<SceneInfo> {
			Scene("cynotia_1_title", "bgm_title", 0.6f, banner: true),
			Scene("cynotia_2_lobby", "bgm_lobby", 0.6f, banner: true),
			Scene("cynotia_3_workShop", "bgm_lobby", 0.4f, banner: true),
		}, Tips(
			("Upgrade your ship's parts in the workshop.", "작업장에서 우주선 부품을 업그레이드하세요."),
			("Shields recharge when you stay out of fire for a few seconds.", "잠시 공격을 받지 않으면 쉴드가 회복됩니다."),
			("Missiles lock on to what your radar detects.", "미사일은 레이더가 탐지한 적을 추적합니다.")));
		// The user starts as "Guest" with 1000 gold and 10 cash, owning only the first ship from
		// Ships.
		Add<Cynotia.User>("User", null, u =>
		{
			u.s = new J.User.S { userName = "Guest", gold = 1000, cash = 10 };
			u.myShips = new List<Cynotia.SpaceShip> { Ships()[0] };
			// s1 starts with an empty list of ship data, and the selected stage is a blank Stage.
			u.s1 = new Cynotia.User.S1 { myShips = new List<Cynotia.SpaceShip.S>() };
			u.selectedStage = new Cynotia.Stage();
		});
		return Ui(lobby);
	}

	static List<Cynotia.SpaceShip> ships;

	/// <summary>The ship prefabs: [0] is owned at first, [1] is for sale for gold, [2] for cash.</summary>
	public static List<Cynotia.SpaceShip> Ships()
	{
		// A UnityEngine.Object converts to false once it has been destroyed, so if any cached ship
		// is gone, the whole list is rebuilt.
		if (ships == null || !ships.TrueForAll(s => s)) ships = NewShips();
		return ships;
	}

	/// <summary>
	/// k scales the ship's stats: Falcon 1 (free), Raven 1.3 (3000 gold) and Phoenix 1.6 (10 cash).
	/// </summary>
	static List<Cynotia.SpaceShip> NewShips() => new List<Cynotia.SpaceShip> { Ship("Falcon", 0, 0, 1), Ship("Raven", 3000, 0, 1.3f), Ship("Phoenix", 0, 10, 1.6f) };

	static Cynotia.SpaceShip Ship(string name, int gold, int cash, float k)
	{
		var go = Go(name);
		Add<Rigidbody>(go, r => r.useGravity = false);
		Add<PhotonView>(go);
		var ship = Add<Cynotia.SpaceShip>(go, s => { s.priceGold = gold; s.priceCash = cash; });
		Add<J.Destroyable>(go);
		Add<J.Detectable>(go, d => d.eventCasters = new List<J.EventCaster_onDestroyed>());
		Add<Cynotia.SpaceShipNetworking>(go);
		// Makes a child part named n at level 1, with upgrade cost settings of 100 and 20. The
		// part-specific setter runs last, so it can override these defaults.
		T Part<T>(string n, Action<T> set) where T : Equipment => Add<T>(n, go.transform, e =>
		{
			e.s = new Equipment.S { name = n, lv = 1 };
			e.category = n; e.upgradeCostInit = 100; e.upgradeCostMultiple = 20;
			set(e);
		});
		ship.radar = Part<Radar>("radar", e => e.rangeRadius = 1600);
		// The trigger sphere's radius matches the radar's rangeRadius of 1600.
		Add<SphereCollider>(ship.radar.gameObject, c => { c.isTrigger = true; c.radius = 1600; });
		// Body hp is 50*k, giving 50, 65 and 80 for the three ships. Shield hp (20*k), engine
		// speed (100*k) and vulcan power (1*k) scale the same way.
		ship.body = Part<Cynotia.Body>("body", e => e.hp = 50 * k);
		ship.engine = Part<Engine>("engine", e => { e.speed = 100 * k; e.accel = 10; e.boostEnergy = 30; e.r = new Engine.R(); });
		ship.shield = Part<Cynotia.Shield>("shield", e => e.hp = 20 * k);
		Add<AudioSource>(ship.shield.gameObject);
		var vulcan = Part<Cynotia.Vulcan>("vulcan", e => { e.pow = 1 * k; e.shotInterval = 0.1f; e.shotCount = 30; e.audio_onFire = Clip("vulcan_fire"); });
		Add<AudioSource>(vulcan.gameObject);
		ship.weapons = new List<Cynotia.Weapon> { vulcan };
		ship.detector = Add<J.Detector>("detector", go.transform, d => d.detectedObjs = new List<GameObject>());
		Add<SphereCollider>(ship.detector.gameObject, c => c.isTrigger = true);
		// FightParts receives true only for Raven. The launcher it returns supplies the last
		// equipment entry.
		var launcher = FightParts(ship, vulcan, name == "Raven");
		// The equipment list holds each part's S object in this order: radar, body, engine,
		// shield, vulcan, launcher.
		ship.s = new Cynotia.SpaceShip.S { name = name, lv = 1, equips = new List<Equipment.S> { ship.radar.s, ship.body.s, ship.engine.s, ship.shield.s, vulcan.s, launcher.s } };
		Asset(go);
		return ship;
	}

	// ---- shooter ----

	/// <summary>App (+JSceneManager), TpsUser, main camera, UI Root with JUi and JPopup. Returns the UI Root.</summary>
	static Transform TpsBase(string lobby)
	{
		AppObject("tps", new List<SceneInfo> {
			Scene("1_title", "bgm_title", 0.6f),
			Scene("2_lobby", "bgm_lobby", 0.6f),
			Scene("dust", "bgm_battle", 0.5f, interstitial: true),
		}, Tips(
			("Buy weapons and characters in the locker.", "락커에서 무기와 캐릭터를 구입하세요."),
			("Every kill earns gold; every death costs some.", "적을 쓰러뜨리면 골드를 얻고, 쓰러지면 골드를 잃습니다.")));
		// The slot count is the number of ItemInfo.Type values. The loop below opens the first
		// three slots, so the enum needs at least three values or the indexer throws.
		int slots = Enum.GetValues(typeof(ItemInfo.Type)).Length;
		Add<TpsUser>("TpsUser", null, u =>
		{
			u.icon = Tex("icon_user");
			u.option = new Cynotia.Option();
			u.stage = TpsStage("dust", 1);
			u.isSlotOpens = new List<bool>(new bool[slots]);
			for (int i = 0; i < 3; i++) u.isSlotOpens[i] = true;
			// The starting character data is loaded from Resources. The user owns only "Recruit"
			// and a level-1 "Fist" item at first.
			u.tpsCharacterInfo = Resources.Load<TpsCharacterInfo>("datas/tpsCharacterInfos/recruit");
			u.purchasedCharacterNames = new List<string> { "Recruit" };
			u.purchasedStageNames = new List<string>();
			u.itemsInInven = new List<InvenItemInfo> { new InvenItemInfo("Fist", null, true, 1, 0) };
			// There is one equipped entry per slot, and all start as null.
			u.equipedItems = new List<InvenItemInfo>(new InvenItemInfo[slots]);
		});
		return Ui(lobby);
	}

	// ---- both games ----

	static App AppObject(string project, List<SceneInfo> scenes, List<App.LoadingMsg> tips)
	{
		var go = Go("App");
		var app = Add<App>(go, a =>
		{
			a.projectName = project;
			a.version = 1.0f;
			// The market URL is built from the project name, so each game gets its own link.
			a.url_market = "market://details?id=com.jgames." + project;
			a.r = new App.R { gold = Money("icon_gold", "Gold", "골드"), cash = Money("icon_cash", "Cash", "캐시") };
			a.isOnlineGame = true;
			a.testServerAppId = "test-server-app-id";
			a.mainServerAppId = "main-server-app-id";
			a.serverVersion = "1.0";
			a.loadingMsgs = tips;
			// FadePanel is cached, so every scene's App shares one fade panel object.
			a.p_panelFadeScreen = FadePanel();
		});
		Add<JSceneManager>(go, m =>
		{
			m.MY_BANNERS_AD_UNIT_ID = "ca-app-pub-0000000000000000/1111111111";
			m.MY_INTERSTISIALS_AD_UNIT_ID = "ca-app-pub-0000000000000000/2222222222";
			m.sceneInfos = scenes;
		});
		Add<AudioSource>(go);
		return app;
	}

	/// <summary>
	/// Defaults to no banner and no interstitial. When a banner is shown, it uses the standard
	/// banner size at the bottom centre.
	/// </summary>
	static SceneInfo Scene(string name, string bgm, float volume, bool banner = false, bool interstitial = false) => new SceneInfo
	{
		sceneName = name, bgmClip = Clip(bgm), bgmVolume = volume, hasBanner = banner, bannerAnchor = TextAnchor.LowerCenter,
		bannerSize = GADBannerSize.BANNER, hasInterstisialAdsOnSceneStart = interstitial,
	};

	/// <summary>
	/// Each English and Korean pair becomes one LoadingMsg whose msgs come from Lang.
	/// </summary>
	static List<App.LoadingMsg> Tips(params (string eng, string kor)[] tips) =>
		new List<App.LoadingMsg>(Array.ConvertAll(tips, t => new App.LoadingMsg { msgs = Lang(t.eng, t.kor) }));

	static Money Money(string icon, string eng, string kor) => new Money { icon = Tex(icon), names = Lang(eng, kor) };

	static GameObject fadePanel;

	/// <summary>App.p_panelFadeScreen: a panel with "Sprite_fadeScreen/Label_explain" for the loading tip.</summary>
	static GameObject FadePanel()
	{
		// A cached panel that has been destroyed compares as false, so a new one is built.
		if (fadePanel) return fadePanel;
		var p = Go("Panel_fadeScreen");
		Add<UIPanel>(p, x => x.depth = 100);
		// A black 1280 by 720 sprite on a depth-100 panel covers every other panel built here, the
		// highest of which is the popup list at 30.
		var spr = Add<UISprite>("Sprite_fadeScreen", p.transform, s => { s.color = Color.black; s.width = 1280; s.height = 720; });
		Label("Label_explain", spr.transform, "");
		return fadePanel = Asset(p);
	}

	/// <summary>Main camera, then "UI Root" (UIRoot, its camera, JUi, JPopup).</summary>
	static Transform Ui(string lobby)
	{
		var cam = Add<Camera>("Main Camera", null);
		// The MainCamera tag lets Camera.main find this camera.
		cam.gameObject.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		var root = Go("UI Root", null, typeof(UIRoot)).transform;
		// Layer 5 is Unity's built-in UI layer.
		root.gameObject.layer = 5;
		Go("Camera", root, typeof(Camera), typeof(UICamera));
		JUiObject(root);
		JPopupObject(root, lobby);
		return root;
	}

	static JUi JUiObject(Transform root)
	{
		var go = Go("JUi", root);
		var lower = Label("lb_gameMsg_lower", go.transform, "");
		var upper = Label("lb_gameMsg_upper", go.transform, "");
		// The warning toast starts fully transparent and disabled.
		var toast = Add<UIWidget>("toast_warning", go.transform, w => { w.alpha = 0; w.enabled = false; });
		var warnTitle = Label("lb_warningTitle", toast.transform, "");
		var warnMsg = Label("lb_warningMsg", toast.transform, "");
		var center = Add<UIWidget>("centerMsg", go.transform);
		Label("lb_msg", center.transform, "");
		Hidden(center.gameObject);
		var listRoot = Add<UIWidget>("textListRoot", go.transform);
		var listLabel = Label("lb_textList", listRoot.transform, "");
		// The text list keeps up to 5 paragraphs of history.
		var list = Add<UITextList>(listLabel.gameObject, t => { t.textLabel = listLabel; t.paragraphHistory = 5; });
		Add<AudioSource>(go);
		return Add<JUi>(go, j =>
		{
			j.lb_gameMsg_lower = lower; j.lb_gameMsg_upper = upper;
			j.toast_warning = toast; j.centerMsg = center; j.lb_warningTitle = warnTitle; j.lb_warningMsg = warnMsg;
			j.textListRoot = listRoot; j.textList = list;
		});
	}

	/// <summary>JPopup with the children it looks up by name: popup_gameReslut, popup_inGameObjective, popup_objectiveHud,
	/// popup_yesOrNo, and for ShowPopupOk / ShowTextField: popup_ok (lb_title, lb_msg, btn_ok) and
	/// popup_textField (lb_title, input (UIInput, its onChange -> OnChange_textField), btn_ok, btn_no).</summary>
	static JPopup JPopupObject(Transform root, string lobby)
	{
		// Builds JPopup and all the child popups it uses, each created hidden, then fills in
		// JPopup's references, sounds and lobby name.
		var go = Go("JPopup", root);
		Add<AudioSource>(go);
		var jp = Add<JPopup>(go);
		// The mask panel's depth 9 places it below the yes/no, ok and text-field popups (20 to
		// 22).
		var mask = Add<UIPanel>("panel_mask", go.transform, p => p.depth = 9);
		Hidden(mask.gameObject);

		var countDown = Add<UIWidget>("popup_countDown", go.transform);
		Label("lb_count", countDown.transform, "");
		Hidden(countDown.gameObject);

		// JPopup finds this child by name, so the name must stay exactly as written.
		var result = Add<UIWidget>("popup_gameReslut", go.transform);
		foreach (var n in new[] { "lb_title", "lb_achievedGold", "lb_bonusGold", "lb_totalGold" }) Label(n, result.transform, "");
		Button("btn_ok", result.transform, jp, "OnClick_gameResultOk", "OK");
		Hidden(result.gameObject);

		var objective = Add<UIWidget>("popup_inGameObjective", go.transform);
		Label("lb_title", objective.transform, "");
		Label("lb_msg", objective.transform, "");
		Hidden(objective.gameObject);

		var hud = Add<UIWidget>("popup_objectiveHud", go.transform);
		hud.transform.localPosition = new Vector3(-620, 250, 0);
		Label("lb_title", hud.transform, "");
		Label("lb_msg", hud.transform, "");
		Add<UISprite>("spr_bg", hud.transform);
		Hidden(hud.gameObject);

		// Creates a hidden UIPanel at the given depth with an empty lb_title, the common base for
		// the three dialogs below.
		Transform Popup(string name, int depth)
		{
			var p = Add<UIPanel>(name, go.transform, x => x.depth = depth).transform;
			Label("lb_title", p, "");
			Hidden(p.gameObject);
			return p;
		}
		var yesNo = Popup("popup_yesOrNo", 20);
		Label("lb_msg", yesNo, "");
		Button("btn_yes", yesNo, jp, "OnClick_Ok", "Yes");
		Button("btn_no", yesNo, jp, "OnClick_no", "No");

		var ok = Popup("popup_ok", 21);
		Label("lb_msg", ok, "");
		Button("btn_ok", ok, jp, "OnClick_Ok", "OK");

		var field = Popup("popup_textField", 22);
		var inputGo = Go("input", field);
		var input = Add<UIInput>(inputGo, i => i.label = Label("Label", inputGo.transform, ""));
		// Every edit to the text field calls JPopup.OnChange_textField by name.
		input.onChange.Add(new EventDelegate(jp, "OnChange_textField"));
		Button("btn_ok", field, jp, "OnClick_Ok", "OK");
		Button("btn_no", field, jp, "OnClick_no", "Cancel");

		jp.popup_countDown = countDown;
		jp.popup_gameResult = result.gameObject;
		jp.panel_mask = mask;
		// The popup list is built once and shared by every JPopup.
		jp.p_popupList = PopupListPrefab();
		jp.sound = new JPopup.Sound
		{
			sound_onShowDefault = Clip("popup_show"), onShowGameResult = Clip("game_result"),
			onShowInGameObjective = Clip("objective"), onShowGameObjectiveHud = Clip("objective_hud"),
		};
		// The list of open popups starts empty.
		jp.activePopups = new List<GameObject>();
		jp.sound_goldUp = Clip("gold_up");
		jp.lobbySceneName = lobby;
		return jp;
	}

	static GameObject popupList;

	/// <summary>JPopup.p_popupList: JUiPopupList with lb_title, spr_bg, "Scroll View" and a row prefab (JUiPopupListItem).</summary>
	static GameObject PopupListPrefab()
	{
		// Returns the cached popup list unless it has been destroyed.
		if (popupList) return popupList;
		var item = Go("listItem");
		// Each row is 600 by 100.
		Add<UIWidget>(item, w => { w.width = 600; w.height = 100; });
		var li = Add<JUiPopupListItem>(item);
		li.lb_itemName = Label("lb_itemName", item.transform, "");
		li.uiSpr_img = Add<UI2DSprite>("uiSpr_img", item.transform);
		li.btn_select = Button("btn_select", item.transform, (EventDelegate.Callback)null, "Select");
		// lb_btn is the label the Button helper put under btn_select, found through
		// GetComponentInChildren.
		li.lb_btn = li.btn_select.GetComponentInChildren<UILabel>();
		Asset(item);

		var p = Go("popup_list");
		Add<UIPanel>(p, x => x.depth = 30);
		var pl = Add<JUiPopupList>(p);
		pl.spr_bg = Add<UISprite>("spr_bg", p.transform);
		pl.lb_title = Label("lb_title", p.transform, "");
		// The list is given the row prefab built above, so it must be created after the row.
		pl.p_listItem = item;
		Add<UIScrollView>("Scroll View", p.transform);
		Button("btn_close", p.transform, pl, "OnClick_close", "Close");
		return popupList = Asset(p);
	}
}
