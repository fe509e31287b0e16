using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace J
{
	/// <summary>
	/// Watches a set of Detectables (a mission target group). Each registers this caster in its
	/// eventCasters, and when the last one is destroyed the caster is done and invokes its event.
	/// </summary>
	public class EventCaster_onDestroyed : MonoBehaviour
	{
		public List<Detectable> targets = new List<Detectable>();
		public UnityEvent action_onAllDestroyed;
		[HideInInspector]
		public bool isDone;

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
			if (isDone || targets.Count > 0) return;
			isDone = true;
			if (action_onAllDestroyed != null) action_onAllDestroyed.Invoke();
		}
	}
}
