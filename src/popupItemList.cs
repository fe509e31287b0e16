/*
 * Each Init rebuilds the popup for one equipped slot. It destroys the previous rows, shows the
 * panel, adds one row per ItemInfo sorted by gold and then by cash, and resets the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupItemList : MonoBehaviour {
	public GameObject p_listItemItem;

	Transform listRoot;

	List<GameObject> ins_listItemItems = new List<GameObject>();
	void Awake()
	{
		listRoot = transform.FindChild ("Scroll View");
	}

	public void Init(ListItemEquipedItem listItem_equiped, List<ItemInfo> infos)
	{
		// Old rows are destroyed first, so a repeated Init replaces the list rather than stacking
		// a second one.
		for (int i = 0; i < ins_listItemItems.Count; i++) {
			Destroy (ins_listItemItems [i]);
		}
		ins_listItemItems.Clear ();
		// Shown before the rows are made: their Awake finds this popup only while it is active.
		Show ();
		// The sort works on a copy, so the caller's list keeps its order.
		List<ItemInfo> weaponInfos = infos.OrderBy (x => x.price_gold).ThenBy (x => x.price_cash).ToList ();
		for (int i = 0; i < weaponInfos.Count; i++) {
			GameObject go = Instantiate (p_listItemItem) as GameObject;
			go.transform.parent = listRoot;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3 (0, 180 - 110 * i, 0);

			go.GetComponent<ListItemItem> ().UpdateUi (listItem_equiped, weaponInfos [i]);
			ins_listItemItems.Add (go);
		}

		// The reset comes after the rows are added, so the scroll bounds include them.
		listRoot.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void Show()
	{
		JPopup.instance.ShowCustomPopup (GetComponent<UIPanel>(), false);
	}

	public void Hide()
	{
		JPopup.instance.HideCustomPopup (GetComponent<UIPanel>());
	}
}
