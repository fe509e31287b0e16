using UnityEngine;
using static Build;

public static partial class Scenes
{
	// Shooter locker: the character preview (aimed at "aimTarget"), a row per equipment slot, the character and item popups.
	static void Tps3Locker()
	{
		var ui = TpsBase("2_lobby");
		TpsPrefabs();
		Go("aimTarget").transform.position = new Vector3(-2, 1.5f, 5);
		Label("lb_title", ui, "Locker");

		// Popups stay active (off screen) so the managers and rows find them in Awake; JPopup shows and hides them.
		T Popup<T>(string name, int depth, string title) where T : MonoBehaviour
		{
			var p = Add<T>(name, ui);
			Add<UIPanel>(p.gameObject, x => x.depth = depth);
			p.transform.localPosition = new Vector3(0, 800, 0);
			Label("lb_title", p.transform, title);
			Add<UIScrollView>("Scroll View", p.transform);
			Button("btn_close", p.transform, p, "Hide", "Close");
			return p;
		}
		var chars = Popup<PopupCharacterList>("PopupCharacterList", 24, "Characters");
		chars.p_listItem = Row<ListItemCharacter>("listItemCharacter", "OnClick_btn", (r, t) =>
		{
			r.lb_characterName = Label("lb_characterName", t, "");
			r.lb_requiredLv = Label("lb_requiredLv", t, "");
			r.lb_hp = Label("lb_hp", t, "");
			return r.lb_btn = Label("lb_btn", t, "");
		});

		var items = Popup<PopupItemList>("PopupItemList", 26, "Items");
		items.p_listItemItem = Row<ListItemItem>("listItemItem", "OnClick_btn", (r, t) =>
		{
			r.lb_itemName = Label("lb_itemName", t, "");
			r.lb_itemInfo = Label("lb_itemInfo", t, "");
			return r.lb_btn = Label("lb_btn", t, "");
		});

		var locker = Add<LockerManager>("LockerManager", ui);
		locker.lb_gold = Label("lb_gold", locker.transform, "");
		locker.lb_cash = Label("lb_cash", locker.transform, "");
		locker.root_listItemEquipedItem = Go("slots", locker.transform).transform;
		locker.p_listItemEquipedItem = Row<ListItemEquipedItem>("listItemEquipedItem", "OnClick_change", (r, t) =>
		{
			r.lb_itemName = Label("lb_itemName", t, "");
			r.lb_itemInfo = Label("lb_itemInfo", t, "");
			return r.lb_btn = Label("lb_btn", t, "");
		});
		Button("btn_changeCharacter", locker.transform, locker, "OnClick_changeCharacter", "Character");
		Button("btn_prev", locker.transform, locker, "OnClick_prev", "Lobby");
		Button("btn_next", locker.transform, locker, "OnClick_next", "Play");
	}

	/// <summary>A list row prefab: a widget with the row script, its labels, and a "btn" whose click calls the row's method (label returned by labels).</summary>
	static GameObject Row<T>(string name, string method, System.Func<T, Transform, UILabel> labels) where T : MonoBehaviour
	{
		var go = Go(name);
		Add<UIWidget>(go, w => { w.width = 600; w.height = 100; });
		var row = Add<T>(go);
		var btn = Button("btn", go.transform, row, method);
		labels(row, go.transform).transform.parent = btn.transform;
		return Asset(go);
	}
}
