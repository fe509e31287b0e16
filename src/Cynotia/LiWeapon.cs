using System;
using UnityEngine;

namespace Cynotia
{
	/// <summary>
	/// One workshop row: an equipment part's name, level, description and upgrade cost. The
	/// upgrade button shows only for an owned ship.
	/// </summary>
	public class LiWeapon : MonoBehaviour
	{
		[Serializable]
		public class R
		{
			public UILabel lb_name;
			public UILabel lb_lv;
			public UILabel lb_description;
			public UILabel lb_upgradeCost;
			public GameObject btn_upgrade;
		}
		public R r;

		Equipment equip;

		public void Init(Equipment equip, bool isMyShip)
		{
			this.equip = equip;
			r.btn_upgrade.SetActive(isMyShip);
			UIEventListener.Get(r.btn_upgrade).onClick = OnClick_upgrade;
			UpdateUi();
		}

		void OnClick_upgrade(GameObject go)
		{
			equip.Upgrade();
			UpdateUi();
		}

		void UpdateUi()
		{
			r.lb_name.text = equip.s.name;
			r.lb_lv.text = "Lv. " + equip.s.lv + "/" + equip.maxLv;
			r.lb_description.text = equip.GetDescription();
			r.lb_upgradeCost.text = equip.upgradeCost.ToString();
		}
	}
}
