/*
 * Builds the lobby scene. It sets up the shared base, a top-down camera, a path finder, a
 * three-by-three hex map of tiles, the player icon, SingleLobbyManager with its HUD and move and
 * buy indicators, and a sliding tile info panel, then adds the multiplayer objects through
 * LobbyMulti. The local function T makes each tile: a collider on TileLayer, a hex JNode, a Tile
 * holding its Stage, shared materials and child icons and text meshes, and finally a name taken
 * from its coordinate. SingleLobbyManager receives an input mask limited to TileLayer, the Outpost
 * tile as its start, and the player icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Build;
using Cynotia;

public static partial class Scenes
{
	/// <summary>
	/// Every tile is put on this layer, and the lobby's input mask is built from it as 1 &lt;&lt; 8
	/// = 256.
	/// </summary>
	public const int TileLayer = 8;

	// Space-ship lobby: a hex map of 3 rows (Tile + JNode + Stage) walked and bought with action points, gold and cash.
	// Tiles are named by their JNode coordinate; neighbours are under 1 unit apart (the map is scaled 0.9):
	//   row 2:  t_000_006 Dark zone (800 gold) | t_002_006 Ruins (under construction) | t_004_006 Far star (1500 gold)
	//   row 1:     t_001_003 Nebula (800 gold) | t_003_003 Asteroids (bought, unwalkable) | t_005_003 Crystal moon (20 cash)
	//   row 0:  t_000_000 Outpost, stage (start) | t_002_000 Hangar, shop | t_004_000 Arena, multiplay
	static void CynotiaLobby()
	{
		var ui = CynotiaBase("cynotia_2_lobby");
		var cam = GameObject.Find("Main Camera").transform;
		// The camera is pitched 90 degrees to look straight down from height 6. Its x 1.1 and z
		// 0.8 sit over the middle of the scaled map, whose tiles span about 0 to 2.25 in x and 0
		// to 1.62 in z.
		cam.position = new Vector3(1.1f, 6, 0.8f);
		cam.eulerAngles = new Vector3(90, 0, 0);
		Add<J.PathFinder>("PathFinder", null);
		var map = Go("map", null).transform;
		// The scale multiplies every tile's local position, so a tile at local (1.5, 0, 0.9) ends
		// up at (1.35, 0, 0.81).
		map.localScale = Vector3.one * 0.9f;

		var go = Go("SingleLobbyManager", ui);
		Add<AudioSource>(go);
		var lobby = Add<SingleLobbyManager>(go);
		var info = Add<TileInfoPanel>(go);

		// This Tile.R only holds the shared materials. Each tile's own R copies these references,
		// so all tiles use the same Material objects.
		var mats = new Tile.R();
		foreach (var f in typeof(Tile.R).GetFields())
			if (f.FieldType == typeof(Material)) f.SetValue(mats, new Material(f.Name.Substring(4)));
		// Start actions receive the tile's Stage. This one hands it to SingleLobbyManager to enter
		// a single-player game.
		UnityAction<Stage> single = s => lobby.OnClick_enterSinglePlayGame(s);
		// The multiplay tile opens the room list of MultiLobbyManager, which LobbyMulti (below) adds.
		UnityAction<Stage> multi = s => UnityEngine.Object.FindObjectOfType<MultiLobbyManager>().OnClick_multiplayGameTileStart(s);
		// The shop action ignores the stage and loads the workshop scene.
		UnityAction<Stage> shop = s => App.ins.LoadLevel("cynotia_3_workShop");
		// x is the column and z is the row. bought and walk together decide whether the path node
		// is walkable, while act and scene set what the tile's start button does.
		Tile T(int x, int z, string eng, string kor, Tile.Category cat, bool bought, int gold = 0, int cash = 0, bool walk = true,
			UnityAction<Stage> act = null, string scene = null)
		{
			var t = Go("tile", map);
			t.layer = TileLayer;
			// Odd rows shift half a unit in x to form the hex stagger, and rows are 0.9 apart. For
			// example, T(1,1) sits at local (1.5, 0, 0.9).
			t.transform.localPosition = new Vector3(x + 0.5f * (z % 2), 0, z * 0.9f);
			Add<Renderer>(t);
			Add<BoxCollider>(t, c => c.size = new Vector3(0.95f, 0.1f, 0.95f));
			// The node is walkable only when the tile is both bought and walkable. Nebula (not
			// bought) and Asteroids (walk false) both start unwalkable. The adjacency lists are
			// created empty.
			Add<J.JNode>(t, n => { n.type = J.JNode.Type.Hex; n.isWalkable = bought && walk; n.adjacents_cross = new List<J.JNode>(); n.adjacents_diagonal = new List<J.JNode>(); });
			var tile = Add<Tile>(t, c =>
			{
				// Tile.isWalkable keeps only the walk flag, so for a tile not yet bought it
				// differs from the JNode's flag.
				c.category = cat; c.isWalkable = walk; c.icon = Tex("icon_" + eng);
				c.tileNames = Lang(eng, kor);
				c.description = Lang(eng + ": a sector of the Cynotia belt.", kor + ": 시노티아 벨트의 구역.");
				c.action_onClickStart = new UnityEvent<Stage>();
				// Tiles without an action, such as Asteroids and Ruins, still get an event, just
				// with no listener.
				if (act != null) c.action_onClickStart.AddListener(act);
				// Bought tiles are called without prices, so both prices are 0. Crystal moon has
				// only a cash price (20) and the others only gold.
				c.stage = new Stage { openPrice_gold = gold, openPrice_cash = cash };
				c.stage.s.isPurchased = bought;
				c.stage.s1.sceneName = scene;
				c.r = new Tile.R
				{
					mat_selected = mats.mat_selected, mat_deselected = mats.mat_deselected, mat_forUnwalkable = mats.mat_forUnwalkable,
					mat_forCanPurchased = mats.mat_forCanPurchased, mat_forCanNotPurchsed = mats.mat_forCanNotPurchsed,
					mat_forEnemyTerritory = mats.mat_forEnemyTerritory, mat_underConstruction = mats.mat_underConstruction,
					color_mainIcon = Color.white,
				};
				// Text meshes sit under the icons they belong to, so hiding the gold or cash icon
				// also hides its price text.
				c.r.icon_main = Go("icon_main", t.transform, typeof(Renderer));
				c.r.text_main = Add<TextMesh>("text_main", t.transform);
				c.r.icon_gold = Hidden(Go("icon_gold", t.transform));
				c.r.text_costGold = Add<TextMesh>("text_costGold", c.r.icon_gold.transform);
				c.r.icon_cash = Hidden(Go("icon_cash", t.transform));
				c.r.text_costCash = Add<TextMesh>("text_costCash", c.r.icon_cash.transform);
				var timer = Go("timer", t.transform);
				c.r.leftTimeSlideBar = Go("leftTimeSlideBar", timer.transform).transform;
				c.r.text_leftTime = Add<TextMesh>("text_leftTime", timer.transform);
			});
			// The name encodes the coordinate as 2x + z%2 and 3z, padded to three digits. For
			// example, T(2,1) gives 2*2+1 = 5 and 3*1 = 3, so the name is t_005_003.
			t.name = "t_" + (2 * x + z % 2).ToString("000") + "_" + (3 * z).ToString("000");
			return tile;
		}
		// The Outpost tile is kept so that it can become lobby.startTile.
		var start = T(0, 0, "Outpost", "전초기지", Tile.Category.Default, true, act: single, scene: "cynotia_stage1");
		T(1, 0, "Hangar", "격납고", Tile.Category.Shop, true, act: shop);
		T(2, 0, "Arena", "투기장", Tile.Category.MultiPlayGame, true, act: multi, scene: "cynotia_multi1");
		T(0, 1, "Nebula", "성운", Tile.Category.Default, false, gold: 800, act: single, scene: "cynotia_stage1");
		T(1, 1, "Asteroids", "소행성대", Tile.Category.Default, true, walk: false);
		T(2, 1, "Crystal moon", "수정 달", Tile.Category.Default, false, cash: 20, act: single, scene: "cynotia_stage1");
		T(0, 2, "Dark zone", "암흑 지대", Tile.Category.Default, false, gold: 800, act: single, scene: "cynotia_stage1");
		T(1, 2, "Ruins", "폐허", Tile.Category.UnderConstruction, false);
		T(2, 2, "Far star", "먼 별", Tile.Category.Default, false, gold: 1500, act: single, scene: "cynotia_stage1");

		var icon = Go("playerIcon", null).transform;
		// The icon starts at the origin, which is the Outpost tile's position, lifted 0.05 above
		// the tile surface.
		icon.position = new Vector3(0, 0.05f, 0);

		// The HUD, the move and buy indicators (with the "btn" and "lb_actionPoints" children SingleLobbyManager looks up).
		var hud = Go("hud", ui).transform;
		var r = new SingleLobbyManager.R
		{
			audio_tileSelected = Clip("tile_selected"), audio_playerMoving = Clip("player_moving"), audio_playerArrived = Clip("player_arrived"),
			lb_userName = Label("lb_userName", hud, ""), lb_lv = Label("lb_lv", hud, ""), lb_userInfo = Label("lb_userInfo", hud, ""),
		};
		// The indicator's children are named "lb_actionPoints" and "btn" because
		// SingleLobbyManager looks them up by those names. The button is created with no handler.
		var move = Add<UIWidget>("indicator_move", ui).gameObject;
		Label("lb_actionPoints", move.transform, "");
		LangLabel("Label", Button("btn", move.transform, null).transform, "Move", "이동");
		var buy = Add<UIWidget>("indicator_buy", ui).gameObject;
		r.lb_indicatorBuy_price = Label("lb_price", buy.transform, "");
		r.uiTex_indicator_goldOrCash = Add<UITexture>("uiTex_goldOrCash", buy.transform);
		LangLabel("Label", Button("btn", buy.transform, null).transform, "Buy", "구입");
		// Hidden returns the object it hides, so both indicators are stored in R already hidden.
		r.indicator_move = Hidden(move);
		r.indicator_buy = Hidden(buy);
		lobby.r = r;
		// Only colliders on layer 8 (the tiles) pass this mask.
		lobby.layerMask_forInput = 1 << TileLayer;
		lobby.startTile = start;
		lobby.playerIcon = icon;

		// The tile info panel: it waits off screen at x 835 and slides in to 443.
		var root = Add<UIPanel>("panel_tileInfo", ui, p => p.depth = 5).transform;
		root.localPosition = new Vector3(835, 0, 0);
		// The Panel holds every reference TileInfoPanel uses. Its root is the transform that is
		// moved to slide the panel.
		var p = new TileInfoPanel.Panel { root = root };
		p.lb_tileName = Label("lb_tileName", root, "");
		p.lb_description = Label("lb_description", root, "");
		p.lb_leftTimeForNextTrial = Label("lb_leftTimeForNextTrial", root, "");
		p.root_missionTimeLimt = Go("root_missionTimeLimit", root);
		LangLabel("lb_caption", p.root_missionTimeLimt.transform, "Time limit", "제한 시간");
		p.lb_missionTimeLimit = Label("lb_missionTimeLimit", p.root_missionTimeLimt.transform, "");
		p.btn_upgradeMissionTimeLimit = Button("btn_upgradeMissionTimeLimit", p.root_missionTimeLimt.transform, null);
		p.lb_upCostMissionTimeLimit = Label("lb_upCostMissionTimeLimit", p.btn_upgradeMissionTimeLimit.transform, "");
		p.root_trialInterval = Go("root_trialInterval", root);
		LangLabel("lb_caption", p.root_trialInterval.transform, "Trial interval", "재도전 간격");
		p.lb_trialInterval = Label("lb_trialInterval", p.root_trialInterval.transform, "");
		p.btn_upgradeTrialInteval = Button("btn_upgradeTrialInterval", p.root_trialInterval.transform, null);
		p.lb_upCostTrialInterval = Label("lb_upCostTrialInterval", p.btn_upgradeTrialInteval.transform, "");
		p.btn_move = Button("btn_move", root, null);
		LangLabel("Label", p.btn_move.transform, "Move", "이동");
		p.lb_actionPoint = Label("lb_actionPoint", p.btn_move.transform, "");
		p.btn_enter = Button("btn_enter", root, null);
		LangLabel("Label", p.btn_enter.transform, "Enter", "입장");
		// The move and enter buttons start hidden, with no handlers wired here.
		Hidden(p.btn_move); Hidden(p.btn_enter);
		info.panel = p;

		// This must run for the multiplay tile to work: its action finds MultiLobbyManager with
		// FindObjectOfType when clicked, and only LobbyMulti adds that object.
		LobbyMulti(ui);
	}
}
