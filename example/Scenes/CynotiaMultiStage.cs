using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Build;

// The multiplay stage "cynotia_multi1": a team-deathmatch room (MultiGameManager), the player rig and the HUD with popup_tdmPause.
public static partial class Scenes
{
	static void CynotiaMultiStage()
	{
		var ui = CynotiaBase("cynotia_2_lobby");
		MultiShips();
		Add<PoolManager>("PoolManager", null);
		Add<ScoreManager>("ScoreManager", null);

		var mgr = Go("MultiGameManager");
		Add<PhotonView>(mgr);
		var mm = Add<Cynotia.MultiGameManager>(mgr, m => m.isPause = false);
		List<Transform> Points(string team, float x)
		{
			var l = new List<Transform>();
			for (int i = 0; i < 2; i++)
			{
				var t = Go("spawn_" + team + (i + 1), mgr.transform).transform;
				t.position = new Vector3(x, 0, i * 100);
				t.rotation = Quaternion.Euler(0, x < 0 ? 90 : -90, 0);
				l.Add(t);
			}
			return l;
		}
		mm.spawnPoints_blue = Points("blue", -400);
		mm.spawnPoints_red = Points("red", 400);

		// The player rig: movement, ship builder, controls, collision checks and the chase camera.
		var player = Go("player");
		player.tag = "Player";
		Add<Rigidbody>(player, r => { r.useGravity = false; r.drag = 2; });
		Add<AudioSource>(player);
		Add<Cynotia.JSpaceshipMovement>(player, m => m.ptc_speedEffect = Add<ParticleSystem>("ptc_speedEffect", player.transform));
		Add<Cynotia.SpaceShipCustomizer>(player);
		Add<Cynotia.SpaceShipController>(player);
		Add<Cynotia.JEventChecker>(player, e => e.actions_onRedbeanAcquired = new List<UnityEvent>());
		var rig = Add<Cynotia.SpaceshipCam>("camRig", player.transform, c =>
		{
			c.offset = new Vector3(0, 4, -25);
			c.curve_forSpawn = new AnimationCurve(new Keyframe(0, 179), new Keyframe(1, 60));
			c.ptc_warp = Add<ParticleSystem>("ptc_warp", c.transform);
		});
		rig.transform.localPosition = rig.offset;
		Add<Camera>("Camera", rig.transform);

		// The HUD: indicator panel, joystick, control and attack groups, timer, hit effects and the team popup.
		Add<UIPanel>("Panel_indicators", ui);
		var hud = Go("HUD", ui);
		var joy = Add<Joystic>("Joystic", hud.transform);
		joy.scrollBar_zoom = Add<UIScrollBar>("scrollBar_zoom", joy.transform, s => s.value = 0.3f);
		var control = Hidden(Go("root_controlUi", hud.transform));
		var attack = Go("root_attackUi", hud.transform);
		joy.btn_fire = Button("btn_fire", attack.transform, (EventDelegate.Callback)null, "Fire");
		Hidden(attack);
		var pause = Add<Cynotia.PopupTdmPause>("popup_tdmPause", ui);
		Add<UIPanel>(pause.gameObject, p => p.depth = 15);
		Label("lb_title", pause.transform, "Choose your team");
		Button("btn_blue", pause.transform, pause, "OnClick_blue", "Blue team");
		Button("btn_red", pause.transform, pause, "OnClick_red", "Red team");
		Button("btn_leave", pause.transform, pause, "OnClick_leave", "Leave room");
		Hidden(pause.gameObject);
		UIWidget Effect(string n) => Hidden(Add<UIWidget>(n, hud.transform).gameObject).GetComponent<UIWidget>();
		var um = Add<Cynotia.GameUiManager>("GameUiManager", hud.transform);
		Add<AudioSource>(um.gameObject);
		um.r = new Cynotia.GameUiManager.R
		{
			popup_tdmPause = pause, lb_leftTime = Label("lb_leftTime", hud.transform, ""),
			root_controlUi = control, root_attackUi = attack,
			effect_shieldDamage = Effect("effect_shieldDamage"), effect_bodyDamage = Effect("effect_bodyDamage"), effect_hitSuccess = Effect("effect_hitSuccess"),
			audio_countDown = Clip("count_down"), audio_countDownEnd = Clip("count_down_end"), audio_lockOn = Clip("lock_on"),
			audio_detection = Clip("detection"), audio_collectItem = Clip("collect_item"),
		};
		OtherPlayers(ui);
	}

	static List<Cynotia.SpaceShip> multiShips;

	/// <summary>Registers the multiplay's own ship prefabs as Resources "spaceShips/NAME": the ships with the flight parts of the single
	/// stage (engine jets, flare and sounds, trails; the fight parts come with every ship) and the hull collider other players' shots hit.
	/// They are kept apart from Ships(), so a scene built later gets only what it gives its ship.</summary>
	static void MultiShips()
	{
		if (multiShips == null || !multiShips.TrueForAll(s => s))
		{
			multiShips = NewShips();
			foreach (var ship in multiShips) Add<SphereCollider>(FlightParts(ship).gameObject, c => c.radius = 5);
		}
		foreach (var ship in multiShips) Prefab("spaceShips/" + ship.s.name, ship.gameObject);
	}

	/// <summary>The host's stand-in for other players' clients on the Photon server ("OtherPlayers/btn_..."):
	/// a rival joins (with what its lobby set), takes the red team with a ship, moves it, fires and stops, hits the player,
	/// is shot down (its client reports the kill line its game builds from both players' team and lv), leaves;
	/// the server drops the connection.</summary>
	static void OtherPlayers(Transform ui)
	{
		var root = Go("OtherPlayers", ui).transform;
		root.localPosition = new Vector3(560, -300, 0);
		PhotonPlayer rival = null;
		GameObject ship = null;
		PhotonView View() => ship ? ship.GetComponent<PhotonView>() : null;
		Button("btn_rivalJoins", root, () =>
		{
			rival = PhotonNetwork.AddRemotePlayer("Rival");
			rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "lv", 3 }, { "id", "Rival" + PhotonNetwork.time } });
		}, "Rival joins");
		Button("btn_rivalRed", root, () =>
		{
			var mine = PhotonNetwork.player.customProperties["shipData"];
			rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "team", "red" }, { "kills", 0 }, { "deaths", 0 }, { "shipData", mine } });
			ship = PhotonNetwork.InstantiateAs(rival, "spaceShips/Falcon", new Vector3(400, 0, 0), Quaternion.Euler(0, -90, 0));
		}, "Rival spawns red");
		Button("btn_rivalMoves", root, () => PhotonNetwork.ReceiveSerialize(View(), ship.transform.position + Vector3.left * 50,
			Quaternion.Euler(0, -90, 0), new Vector2(10, 0), 200f), "Rival moves");
		Button("btn_rivalFires", root, () => PhotonNetwork.ReceiveRpc(rival, View(), "StartFire", "vulcan"), "Rival fires");
		Button("btn_rivalStops", root, () => PhotonNetwork.ReceiveRpc(rival, View(), "StopFire", "vulcan"), "Rival stops firing");
		Button("btn_rivalHits", root, () =>
		{
			var mine = GameObject.FindWithTag("Player").GetComponentInChildren<PhotonView>();
			if (mine) PhotonNetwork.ReceiveRpc(rival, mine, "Rpc_applyDmg", rival, 40f, Vector3.forward);
		}, "Rival hits you");
		Button("btn_rivalDown", root, () =>
		{
			PhotonNetwork.ReceiveRpc(rival, View(), "Rpc_destroyThis", PhotonNetwork.player);
			var mm = Object.FindObjectOfType<Cynotia.MultiGameManager>();
			string Named(PhotonPlayer p) => J.Methods.GetColorString((string)p.customProperties["team"], "<Lv." + p.customProperties["lv"] + ">" + p.name);
			PhotonNetwork.ReceiveRpc(rival, mm.GetComponent<PhotonView>(), "Rpc_sendTextListMsg", Named(PhotonNetwork.player) + " destroyed " + Named(rival) + ".");
		}, "You shoot the rival down");
		Button("btn_rivalLeaves", root, () => PhotonNetwork.RemoveRemotePlayer(rival), "Rival leaves");
		Button("btn_serverLost", root, () => PhotonNetwork.Disconnect(), "Server drops");
	}
}
