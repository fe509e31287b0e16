using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In-game weapon bar: one slot per equipped, enabled item. A tap raises onItemSelected with the
/// slot's ItemInfo.Type as an int; the selected slot is highlighted.
/// </summary>
public class ItemSelector : MonoBehaviour
{
	public static ItemSelector ins;
	public static event System.Action<int> onItemSelected;

	public GameObject p_slot;
	public Transform root_slots;
	const float slotSpacing = 120;

	[HideInInspector]
	public int selectedIndex;

	List<GameObject> ins_slots = new List<GameObject>();
	UILabel[] lb_slots = new UILabel[0];

	void Awake()
	{
		ins = this;
	}

	// Multiplayer scenes have no SingleGameManager to call Init, so the bar builds itself once here.
	void Start()
	{
		Init();
	}

	public void Init()
	{
		foreach (GameObject go in ins_slots)
			Destroy(go);
		ins_slots.Clear();

		List<InvenItemInfo> items = TpsUser.ins.equipedItems;
		lb_slots = new UILabel[items.Count];
		selectedIndex = TpsUser.ins.currentEquipIndex;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == null || items[i].isDisabled)
				continue;
			GameObject go = Instantiate(p_slot) as GameObject;
			go.name = "slot_" + (ItemInfo.Type)i;
			go.transform.parent = root_slots;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(slotSpacing * ins_slots.Count, 0, 0);
			lb_slots[i] = go.GetComponentInChildren<UILabel>();
			lb_slots[i].text = items[i].itemInfo.itemName;
			int index = i;
			UIEventListener.Get(go).onClick += (g) => OnClick_slot(index);
			ins_slots.Add(go);
		}
		Update();
	}

	void OnClick_slot(int index)
	{
		if (onItemSelected != null)
			onItemSelected(index);
		// The weapon manager may refuse the slot (medikit, grenade), so the highlight follows what it kept.
		selectedIndex = TpsUser.ins.currentEquipIndex;
	}

	void Update()
	{
		for (int i = 0; i < lb_slots.Length; i++)
			if (lb_slots[i])
				lb_slots[i].color = i == selectedIndex ? Color.yellow : Color.white;
	}
}
