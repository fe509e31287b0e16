using System.Collections.Generic;
using UnityEngine;

namespace J
{
	/// <summary>
	/// Watches a set of Detectables (a mission target group). Each registers this caster in its
	/// eventCasters and leaves targets when destroyed.
	/// </summary>
	public class EventCaster_onDestroyed : MonoBehaviour
	{
		public List<Detectable> targets = new List<Detectable>();

		void Awake()
		{
			foreach (var d in targets)
			{
				if (!d) continue;
				if (d.eventCasters == null) d.eventCasters = new List<EventCaster_onDestroyed>();
				if (!d.eventCasters.Contains(this)) d.eventCasters.Add(this);
			}
		}

		/// <summary>
		/// Shows the targets on the radar (those marked isAlwaysDetected get an indicator).
		/// </summary>
		public void Activate()
		{
			foreach (var d in targets)
			{
				if (d) d.InitByEventCaster();
			}
		}

		public void OnDestroyDetectabe(Detectable d)
		{
			targets.Remove(d);
		}
	}
}
