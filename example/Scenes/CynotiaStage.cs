using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Build;

public static partial class Scenes
{
	/// <summary>The stage a lobby tile would hand over in User.selectedStage (used when no User came from the lobby).</summary>
	public static Cynotia.Stage Stage1() => new Cynotia.Stage { timeLimit = 60, trialInterval = 300, s1 = new Cynotia.Stage.S1 { sceneName = "cynotia_stage1" } };

	// Single-play stage: the player rig (JSpaceshipMovement, SpaceShipCustomizer, camera rig), the starting point, the HUD
	// (GameUiManager, Joystic, btn_fire), ScoreManager, PoolManager, J.EventManager (mission), the red beans, and the enemies
	// (StageEnemies, given the "stage" root whose "caster_enemies" EventCaster_onDestroyed takes the mission's targets).
	static void CynotiaStage()
	{
		var ui = CynotiaBase("cynotia_2_lobby");
		if (!Cynotia.User.ins) Object.FindObjectOfType<Cynotia.User>().selectedStage = Stage1();
		var mainCam = GameObject.Find("Main Camera");
		mainCam.tag = "Untagged";
		mainCam.GetComponent<Camera>().enabled = false;
		foreach (var ship in Ships()) Prefab("spaceShips/" + ship.s.name, FlightParts(ship).gameObject);

		var stage = Go("stage").transform;
		Go("PoolManager", null, typeof(PoolManager));
		Go("ScoreManager", null, typeof(ScoreManager));
		var start = Go("startingPoint", stage).transform;
		start.position = new Vector3(0, 0, 0);

		// mission: destroy the marked enemies, then collect three red beans
		var em = Add<J.EventManager>("EventManager", null, e => e.bonusGold = 50);
		var caster = Add<J.EventCaster_onDestroyed>("caster_enemies", stage);
		em.objectives = new List<J.EventManager.Objective> {
			new J.EventManager.Objective { title = Lang("Mission 1", "임무 1"), msg = Lang("Destroy the marked enemies", "표시된 적을 파괴하라"), caster = caster },
			new J.EventManager.Objective { title = Lang("Mission 2", "임무 2"), msg = Lang("Collect the red beans", "빨간 콩을 모아라"), requiredCount = 3 },
		};
		// Straight ahead of the resting ship: wide enough to meet it wherever its idle hover (up to ~10 sideways) has left it,
		// and far enough apart that a bean the ship pushes ahead does not knock the next one off the line first.
		for (int i = 0; i < 3; i++)
		{
			var bean = Add<SphereCollider>("redBean" + i, stage, c => c.radius = 8).gameObject;
			Add<Rigidbody>(bean, r => { r.useGravity = false; r.mass = 0.05f; });
			bean.tag = "RedBean";
			bean.transform.position = new Vector3(0, 0, 85 + 80 * i);
		}

		// player rig
		var player = Go("player", null, typeof(Rigidbody));
		Add<AudioSource>(player, a => { a.clip = Clip("booster_recharge"); a.loop = true; });
		player.tag = "Player";
		player.layer = 8;
		Add<Rigidbody>(player, r => { r.useGravity = false; r.drag = 2; });
		Add<SphereCollider>(player, c => c.radius = 3);
		var speedFx = Add<ParticleSystem>("ptc_speedEffect", player.transform);
		var warpOut = Go("p_warpOut"); Add<ParticleSystem>(warpOut); Asset(warpOut);
		Add<Cynotia.JSpaceshipMovement>(player, m => { m.ptc_speedEffect = speedFx; m.sound_boosterRecharge = Clip("booster_recharge"); m.p_warpOut = warpOut; });
		Add<Cynotia.SpaceShipCustomizer>(player);
		Add<Cynotia.SpaceShipController>(player);
		var onBean = new UnityEvent(); onBean.AddListener(em.AddCount);
		Add<Cynotia.JEventChecker>(player, c => c.actions_onRedbeanAcquired = new List<UnityEvent> { onBean });
		var rig = Add<Cynotia.SpaceshipCam>("camRig", player.transform, c =>
		{
			c.offset = new Vector3(0, 4, -25);
			c.curve_forSpawn = new AnimationCurve(new Keyframe(0, 179), new Keyframe(1, 60));
			c.curve_forWarpOut = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			c.layerMask = 1 << 0;
		});
		rig.transform.localPosition = new Vector3(0, 4, -25);
		var cam = Go("Camera", rig.transform, typeof(Camera), typeof(AudioListener));
		cam.tag = "MainCamera";
		Add<MotionBlur>(cam);
		rig.ptc_warp = Hidden(Add<ParticleSystem>("ptc_warp", cam.transform).gameObject).GetComponent<ParticleSystem>();
		rig.ptc_dashEffect = Add<ParticleSystem>("ptc_dashEffect", cam.transform);
		player.transform.position = new Vector3(0, 0, -200);

		Add<Cynotia.SingleGameManager>("SingleGameManager", null, g =>
		{
			g.startingPoint = start;
			g.action_onJoined = new List<UnityEvent> { new UnityEvent() };
			g.action_onJoined[0].AddListener(() => JUi.instance.ShowTextList(JLang.Get("Stage 1: the outer belt", "스테이지 1: 외곽 지대")));
		});
		StageHud(ui);
		StageEnemies(stage);
	}

	/// <summary>GameUiManager (lb_leftTime, hit flashes, sounds, control and attack roots), Joystic (sticks, zoom bar, btn_fire).</summary>
	static void StageHud(Transform ui)
	{
		Add<UIPanel>("Panel_indicators", ui);
		var hud = Go("GameUi", ui, typeof(AudioSource));
		var um = Add<Cynotia.GameUiManager>(hud);
		var control = Go("root_controlUi", hud.transform);
		Add<UISprite>("stick_move", control.transform).transform.localPosition = new Vector3(-480, -220, 0);
		Add<UISprite>("stick_look", control.transform).transform.localPosition = new Vector3(480, -220, 0);
		var zoom = Add<UIScrollBar>("scrollBar_zoom", control.transform, s => s.value = 0.3f);
		LangLabel("Label", zoom.transform, "Throttle", "추진력");
		var attack = Go("root_attackUi", hud.transform);
		var fire = Button("btn_fire", attack.transform, (EventDelegate.Callback)null, "FIRE");
		UIWidget Flash(string n) => Hidden(Add<UIWidget>(n, hud.transform).gameObject).GetComponent<UIWidget>();
		um.r = new Cynotia.GameUiManager.R
		{
			lb_leftTime = Label("lb_leftTime", hud.transform, ""),
			root_controlUi = control, root_attackUi = attack,
			effect_shieldDamage = Flash("effect_shieldDamage"), effect_bodyDamage = Flash("effect_bodyDamage"), effect_hitSuccess = Flash("effect_hitSuccess"),
			audio_countDown = Clip("count_down"), audio_countDownEnd = Clip("count_down_end"), audio_lockOn = Clip("lock_on"),
			audio_detection = Clip("detection"), audio_collectItem = Clip("collect_item"),
		};
		Add<Joystic>("Joystic", hud.transform, j => { j.scrollBar_zoom = zoom; j.btn_fire = fire; });
	}

	/// <summary>What a flying ship prefab carries besides its parts: the engine's jets, flare and sounds, and the two trails.</summary>
	static Cynotia.SpaceShip FlightParts(Cynotia.SpaceShip ship)
	{
		var e = ship.engine;
		if (e.r != null && e.r.jet_main) return ship;
		ParticleSystem Jet(string n) => Add<ParticleSystem>(n, e.transform);
		e.r = new Engine.R
		{
			jet_main = Jet("jet_main"), jet_blb = Jet("jet_blb"), jet_blt = Jet("jet_blt"), jet_brb = Jet("jet_brb"), jet_brt = Jet("jet_brt"),
			jet_flb = Jet("jet_flb"), jet_flt = Jet("jet_flt"), jet_frb = Jet("jet_frb"), jet_frt = Jet("jet_frt"),
			flare_jetMain = Add<LensFlare>("flare_jetMain", e.transform),
			audio_wind = Add<AudioSource>("audio_wind", e.transform, a => { a.clip = Clip("wind"); a.loop = true; }),
			audio_engine = Add<AudioSource>("audio_engine", e.transform, a => { a.clip = Clip("engine"); a.loop = true; }),
		};
		Add<TrailControl>("trails", ship.transform, t =>
		{
			t.trailL = Add<TronTrail>("trailL", t.transform);
			t.trailR = Add<TronTrail>("trailR", t.transform);
		});
		return ship;
	}
}
