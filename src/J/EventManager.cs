using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace J
{
	/// <summary>
	/// The single-play mission: objectives run one after another, each shown with
	/// JPopup.ShowInGameObjective and kept up to date on the objective HUD. When the last is
	/// achieved the round timer stops, the player warps out and the success result is shown with
	/// bonusGold added.
	/// </summary>
	public class EventManager : MonoBehaviour
	{
		[Serializable]
		public class Objective
		{
			public List<JLangData> title;
			public List<JLangData> msg;
			// Done when every target of the caster is destroyed (none: no targets to destroy).
			public EventCaster_onDestroyed caster;
			// Done when AddCount was called this many times while the objective was active.
			public int requiredCount;
			[NonSerialized]
			public int count;

			public int leftCount { get { return (caster ? caster.targets.Count : 0) + Mathf.Max(0, requiredCount - count); } }
		}

		public List<Objective> objectives = new List<Objective>();
		public int bonusGold;

		int index = -1;
		int goldAtStart;

		public void StartMonitorEvent()
		{
			if (objectives.Count == 0) return;
			goldAtStart = Cynotia.User.ins.s.gold;
			StopCoroutine("IEnum_monitorEvent");
			StartCoroutine("IEnum_monitorEvent");
		}

		/// <summary>
		/// Hook for scene events (e.g. JEventChecker.actions_onRedbeanAcquired): counts toward the
		/// active objective.
		/// </summary>
		public void AddCount()
		{
			if (index >= 0 && index < objectives.Count) objectives[index].count++;
		}

		IEnumerator IEnum_monitorEvent()
		{
			for (index = 0; index < objectives.Count; index++)
			{
				Objective o = objectives[index];
				o.count = 0;
				string title = JLang.GetString(o.title);
				int left = o.leftCount;
				JPopup.instance.ShowInGameObjective(title, Msg(o, left));
				if (o.caster) o.caster.Activate();
				while (o.leftCount > 0)
				{
					yield return new WaitForSeconds(0.2f);
					if (o.leftCount != left)
					{
						left = o.leftCount;
						JPopup.instance.Update_objectiveHud(title, Msg(o, left));
					}
				}
			}
			var sgm = FindObjectOfType<Cynotia.SingleGameManager>();
			if (sgm) sgm.StopCoroutine("IEnum_checkLeftTime");
			JUi.instance.PopMessage(JUi.MsgType.Notice, JLang.Get("Mission Complete", "미션 완료"), 2f);
			int achievedGold = Cynotia.User.ins.s.gold - goldAtStart;
			Cynotia.User.ins.ChangeGold(bonusGold, null);
			var move = FindObjectOfType<Cynotia.JSpaceshipMovement>();
			if (move) move.WarpOut();
			JPopup.instance.ShowGameResult(5f, true, achievedGold, bonusGold);
		}

		static string Msg(Objective o, int left)
		{
			string msg = JLang.GetString(o.msg);
			return left > 0 ? msg + " (" + left + ")" : msg;
		}
	}
}
