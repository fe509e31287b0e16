/*
 * Gives a ship body hit points that rise by one per level above 1 and are copied to the
 * Destroyable on the parent, so level 5 with a base of 50 gives 54.
 */
using UnityEngine;
using J;

namespace Cynotia {
	public class Body : Equipment {
		public float hp = 50;
		private float initHp;

		public override void Init(Equipment.S s) {
			base.Init(s);
			// The Inspector value is taken as the base once, so later level changes recompute from
			// it instead of building on each other.
			initHp = hp;
			UpdateStat(s);
		}
		public override void UpdateStat(Equipment.S s) {
			base.UpdateStat(s);
			hp = initHp + (s.lv-1) * 1;
			GetComponentInParent<Destroyable>().hp = hp;
		}
		public override string GetDescription() {
			return "Hp : " + hp.ToString();
		}
	}
}
