using System.Collections.Generic;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	// Space-ship workshop: the RtsCam camera pans over the ships (under "ships", 10 apart downward); the ship info panel
	// shows the ship in front of it with one p_li_weapon row per part; buy / select / back (or Escape) to the lobby.
	static void CynotiaWorkShop()
	{
		var ui = CynotiaBase("cynotia_2_lobby");
		var cam = Camera.main;
		cam.transform.position = new Vector3(0, 10, -20);
		Add<J.RtsCam>(cam.gameObject);
		Go("ships").transform.position = new Vector3(0, 10, 0);

		var go = Go("WorkShopManager", ui);
		var man = Add<Cynotia.WorkShopManager>(go, m => { m.ships = new List<Cynotia.SpaceShip>(Ships()); m.ins_ships = new List<Cynotia.SpaceShip>(); });
		var um = Add<Cynotia.WorkShopUiManager>(go);
		var panel = Add<UIWidget>("shipInfoPanel", go.transform).transform;
		panel.localPosition = new Vector3(375, -62, 0);
		var buy = Button("btn_buy", panel, (EventDelegate.Callback)null);
		LangLabel("Label", buy.transform, "Buy", "구매");
		um.shipInfoPanel = new Cynotia.WorkShopUiManager.ShipInfoPanel
		{
			root = panel,
			lb_shipName = Label("lb_shipName", panel, ""),
			btn_buy = buy,
			btn_select = LangLabelOn(Button("btn_select", panel, (EventDelegate.Callback)null), "Select", "선택"),
			btn_selected = LangLabelOn(Hidden(Go("btn_selected", panel, typeof(UISprite))), "Selected", "선택됨"),
			equipLiRoot = Go("equipLiRoot", panel).transform,
			p_li_weapon = LiWeaponPrefab(),
			li_equips = new List<GameObject>(),
			uiTex_goldOrCashIcon = Add<UITexture>("uiTex_goldOrCashIcon", buy.transform),
			lb_price = Label("lb_price", buy.transform, ""),
		};
		um.btn_back = LangLabelOn(Button("btn_back", ui, (EventDelegate.Callback)null), "Back", "뒤로");
	}

	static GameObject LangLabelOn(GameObject go, string eng, string kor) { LangLabel("Label", go.transform, eng, kor); return go; }

	static GameObject liWeapon;

	/// <summary>WorkShopUiManager's row prefab p_li_weapon: LiWeapon with its labels and the upgrade button.</summary>
	static GameObject LiWeaponPrefab()
	{
		if (liWeapon) return liWeapon;
		var go = Go("p_li_weapon");
		Add<UIWidget>(go, w => { w.width = 500; w.height = 80; });
		var li = Add<Cynotia.LiWeapon>(go);
		li.r = new Cynotia.LiWeapon.R
		{
			lb_name = Label("lb_name", go.transform, ""),
			lb_lv = Label("lb_lv", go.transform, ""),
			lb_description = Label("lb_description", go.transform, ""),
			lb_upgradeCost = Label("lb_upgradeCost", go.transform, ""),
			btn_upgrade = LangLabelOn(Button("btn_upgrade", go.transform, (EventDelegate.Callback)null), "Upgrade", "업그레이드"),
		};
		return liWeapon = Asset(go);
	}
}
