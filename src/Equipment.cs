/*
 * Base for ship equipment, holding a name and level in the serializable S and a gold upgrade cost
 * derived from that level. The cost is the rounded value of upgradeCostInit plus lv times
 * upgradeCostMultiple; with 100, 15 and level 3 it is 145. Upgrade charges that cost and, inside
 * the gold callback, raises the level, recomputes the stats through the virtual UpdateStat, saves
 * and reports the result.
 */
using System;
using UnityEngine;
using FullInspector;
using Cynotia;

public abstract class Equipment : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer> {
	public string category;
	public int maxLv = 30;
	public float purchaseCost;
	public float upgradeCostInit;
	public float upgradeCostMultiple;
	public int upgradeCost;

	public S s;
	[Serializable]
	public class S {
		public string name;
		public int lv;
	}

	public abstract string GetDescription();

	public virtual void Init(S s) {
		this.s = s;
	}
	public virtual void UpdateStat(Equipment.S s) {
		this.s = s;
		this.upgradeCost = Mathf.RoundToInt(upgradeCostInit + s.lv * upgradeCostMultiple);
	}

	public virtual void Upgrade() {
		if(s.lv >= maxLv) {
			JUi.instance.PopMessage( JUi.MsgType.Error, JLang.Get( "Max Lv. reached", "최대 레벨입니다." ), 1.5f );
			return;
		}
		User.ins.ChangeGold( -upgradeCost, () => {
			s.lv++;
			UpdateStat(s);
			User.ins.Save();
			JUi.instance.PopMessage( JUi.MsgType.Notice, JLang.Get( "Upgrade success (" + s.lv + "/" + maxLv + ")", "업그레이드 성공 (" + s.lv + "/" + maxLv + ")" ), 1.5f );
		} );
	}
}
