using UnityEngine;
using static Build;

public static partial class Scenes
{
	// The death-match map: ground, walls to climb, spawn points per team, the camera rig, sticks and buttons,
	// HUD, item bar, chat, team choice; the characters come from TpsPrefabs.
	static void Dust()
	{
		var ui = DustMap();
		Add<DustHost>("DustHost", null);
		Transform Points(string team, float x)
		{
			var root = Go("spawnPoints_" + team).transform;
			for (int i = 0; i < 2; i++)
			{
				var p = Go(team + "_" + i, root).transform;
				p.position = new Vector3(x, 0, i * 3);
				p.rotation = Quaternion.LookRotation(new Vector3(-x, 0, 0));
			}
			return root;
		}
		var red = Points("red", -10); var blue = Points("blue", 10);

		var chat = Go("Chat", ui);
		Add<PhotonView>(chat);
		var mgr = Add<ChatAndMsgManager>(chat);
		var area = Label("chat_textArea", chat.transform, "");
		var list = Label("chat_textList", area.transform, "");
		Add<UITextList>(list.gameObject, t => { t.textLabel = list; t.paragraphHistory = 8; });
		var input = Add<UIInput>("input_chat", chat.transform, i => i.label = Label("lb_chat", chat.transform, ""));
		input.onSubmit.Add(new EventDelegate(mgr, "OnSubmit"));

		var dm = Add<DeathMatchManager>("DeathMatchManager", null, d =>
		{
			d.spawnPoints_red = new System.Collections.Generic.List<Transform> { red.GetChild(0), red.GetChild(1) };
			d.spawnPoints_blue = new System.Collections.Generic.List<Transform> { blue.GetChild(0), blue.GetChild(1) };
		});
		var teams = Add<UIPanel>("panel_teamSelect", ui, p => p.depth = 5).transform;
		Label("lb_title", teams, "Choose your team");
		Button("btn_red", teams, dm, "OnClick_red", "Red");
		Button("btn_blue", teams, dm, "OnClick_blue", "Blue");
		dm.panel_teamSelect = teams.gameObject;
	}

	/// <summary>What the match and the single-play stage share: user, prefabs, ground and walls, camera rig, sticks, HUD, item bar.</summary>
	static Transform DustMap()
	{
		var ui = TpsBase("2_lobby");
		TpsPrefabs();
		Add<PoolManager>("PoolManager", null);

		void Box(string n, Vector3 pos, Vector3 size) => Add<BoxCollider>(n, null, b => b.size = size).transform.position = pos;
		Box("ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
		Box("wall_high", new Vector3(0, 3, 6), new Vector3(10, 6, 1));       // wall-jump
		Box("ledge", new Vector3(-10, 1.7f, -8), new Vector3(10, 3.4f, 5));  // right of the red spawn: a wall-jump catches its edge (3.4 m), then climb onto it
		Box("crate", new Vector3(6, 0.5f, -6), new Vector3(2, 1, 2));        // climb over
		var camRoot = Add<TpsCamRoot>("TpsCamRoot", null, r => { r.layerMask_forCam = 1; r.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); });
		var tpsCam = Add<TpsCam>("TpsCam", camRoot.transform, c => { c.aimingRoot = camRoot.transform; c.layerMask = 1 | 1 << 21; c.positionDampSpeed = 10; });
		var cam = GameObject.FindWithTag("MainCamera").transform;
		cam.parent = tpsCam.transform;
		cam.localPosition = Vector3.zero; cam.localRotation = Quaternion.identity;

		var pad = Go("Joystic", ui);
		Add<Joystic>(pad, j =>
		{
			j.scrollBar_zoom = Add<UIScrollBar>("scrollBar_zoom", pad.transform, s => s.value = 0);
			j.scrollBar_crouch = Add<UIScrollBar>("scrollBar_crouch", pad.transform, s => s.value = 1);
			j.btn_fire = Button("btn_fire", pad.transform, (EventDelegate.Callback)null, "Fire");
			j.btn_reload = Button("btn_reload", pad.transform, (EventDelegate.Callback)null, "Reload");
			j.btn_sprint = Button("btn_sprint", pad.transform, (EventDelegate.Callback)null, "sprint");
			j.btn_jump = Button("btn_jump", pad.transform, (EventDelegate.Callback)null, "Jump");
			j.btn_crouchBg = Add<UISprite>("btn_crouchBg", pad.transform);
			j.btn_dodge = Add<UISprite>("btn_dodge", pad.transform);
		});

		var hud = Go("Hud", ui);
		Add<TpsHudManager>(hud, h =>
		{
			h.lb_weaponName = Label("lb_weaponName", hud.transform, "");
			h.lb_ammo = Label("lb_ammo", hud.transform, "");
			h.sprite_blood = Add<UISprite>("sprite_blood", hud.transform);
			h.sprite_hitMark = Add<UISprite>("sprite_hitMark", hud.transform);
		});
		var slot = Go("slot");
		Add<UISprite>(slot);
		Label("Label", slot.transform, "");
		var bar = Go("ItemSelector", ui);
		Add<ItemSelector>(bar, s => { s.p_slot = Asset(slot); s.root_slots = Go("root_slots", bar.transform).transform; });
		Add<UIPanel>("Panel_indicators", ui);

		return ui;
	}
}

/// <summary>The lobby's part when "dust" is reached unconnected (started directly, or from a locker started directly):
/// it connects as LobbyManager does; DeathMatchManager then makes the room.</summary>
public class DustHost : MonoBehaviour
{
	void Start()
	{
		if (!PhotonNetwork.connected) PhotonNetwork.ConnectToBestCloudServer(App.ins.serverVersion);
	}
}
