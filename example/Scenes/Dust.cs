using UnityEngine;
using static Build;
using Hashtable = ExitGames.Client.Photon.Hashtable;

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
		Rival(ui, dm);
	}

	/// <summary>The host's stand-in for another player's client ("OtherPlayers/btn_..."), as in cynotia_multi1: a rival joins,
	/// spawns (again, once dead) with the project's character prefab and a rifle on the team you did not take, comes 10 m in
	/// front of you, shoots you, cuts you from behind with its knife (the hit its client reports), chats and leaves. It sends
	/// only what its client would send: properties, instantiation, destroy, position updates and RPCs; your shots, knife and
	/// grenades hurt it through the game's own damage path.</summary>
	static void Rival(Transform ui, DeathMatchManager dm)
	{
		var root = Go("OtherPlayers", ui).transform;
		root.localPosition = new Vector3(560, -300, 0);
		var info = Resources.Load<TpsCharacterInfo>("datas/tpsCharacterInfos/recruit");
		PhotonPlayer rival = null;
		GameObject body = null;
		PhotonView View() => body.GetComponent<PhotonView>();
		Transform Me() => System.Array.Find(Object.FindObjectsOfType<JCharacter>(), c => c.isLocal && c.enabled).transform;
		// Its client changes weapon as the owner of a character does (TpsWeaponManager.OnItemSelected).
		void Hold(ItemInfo.Type type, string prefab)
		{
			if ((int)rival.customProperties["selectedItemCategory"] == (int)type) return;
			rival.SetCustomProperties(new Hashtable { { "selectedItemCategory", (int)type } });
			PhotonNetwork.ReceiveRpc(rival, View(), "Rpc_weaponChange", prefab);
		}
		Button("btn_rivalJoins", root, () => rival = PhotonNetwork.AddRemotePlayer("Rival"), "Rival joins");
		Button("btn_rivalSpawns", root, () =>
		{
			string team = (string)PhotonNetwork.player.customProperties["team"] == "blue" ? "red" : "blue";
			var props = new Hashtable { { "team", team }, { "lv", 4 }, { "characterName", info.characterName }, { "selectedItemCategory", (int)ItemInfo.Type.Rifle },
				{ "initHp", info.hp }, { "hp", info.hp } };
			if (!body) { props.Add("kills", 0); props.Add("deaths", 0); }
			rival.SetCustomProperties(props);
			if (body) Object.Destroy(body);
			var at = (team == "blue" ? dm.spawnPoints_blue : dm.spawnPoints_red)[0];
			body = PhotonNetwork.InstantiateAs(rival, "characters/" + info.prefabName, at.position, at.rotation);
		}, "Rival spawns");
		Button("btn_rivalMoves", root, () =>
		{
			var me = Me();
			PhotonNetwork.ReceiveSerialize(View(), me.position + me.forward * 10, Vector3.zero, -me.forward, me.position + Vector3.up * 1.5f);
		}, "Rival comes in front of you");
		Button("btn_rivalFires", root, () =>
		{
			var me = Me();
			Hold(ItemInfo.Type.Rifle, "rifle_ak47");
			var muzzle = body.GetComponent<TpsWeaponManager>().weapon.fireRoot.position;
			PhotonNetwork.ReceiveRpc(rival, View(), "Rpc_fire", muzzle, Quaternion.LookRotation(me.position + Vector3.up * 1.35f - muzzle));
			PhotonNetwork.ReceiveRpc(rival, me.GetComponent<PhotonView>(), "Rpc_applyDmg", rival, 20f, "spine", -me.forward);   // its AK47's 25 on your spine (0.8)
		}, "Rival shoots you");
		Button("btn_rivalCuts", root, () =>
		{
			var me = Me();
			Hold(ItemInfo.Type.Knife, "knife_combat");
			PhotonNetwork.ReceiveSerialize(View(), me.position - me.forward, Vector3.zero, me.forward, me.position + Vector3.up);
			PhotonNetwork.ReceiveRpc(rival, me.GetComponent<PhotonView>(), "Rpc_applyMeleeAttack", rival, 35f, "spine", me.forward);   // its knife's power
		}, "Rival cuts you from behind");
		Button("btn_rivalChats", root, () => PhotonNetwork.ReceiveRpc(rival, ChatAndMsgManager.ins.photonView, "SendChatMessage", " gg", rival.customProperties["team"]), "Rival chats");
		Button("btn_rivalLeaves", root, () => { PhotonNetwork.RemoveRemotePlayer(rival); body = null; }, "Rival leaves");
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
		Box("roof", new Vector3(-10, 5.5f, -9.5f), new Vector3(10, 4.2f, 2));  // on the ledge's back: another wall-jump and climb reach 7.6 m, high enough to be hurt falling off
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
