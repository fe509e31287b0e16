using System;
using System.Collections;
using UnityEngine;
using FullInspector;

namespace J
{
	/// <summary>
	/// The user's own data (s), saved to PlayerPrefs under projectName + "UserS". Cynotia.User
	/// derives from it and adds the ship data.
	/// </summary>
	public class User : BaseBehavior<FullSerializerSerializer>
	{
		[Serializable]
		public class S
		{
			public string userName;
			public string userIconUrl;
			public int lv = 1;
			public int gold;
			public int cash;
			public int kills;
			public int deaths;
			public int actionPoint = 10;
			public int maxActionPoint = 10;
			public double nextApArchiveTime;
			public string tileNameBelowPlayer;
			public bool isAdRemoved;
			public Cynotia.Option option = new Cynotia.Option();
		}
		public S s = new S();

		/// <summary>
		/// One action point comes back per interval (seconds) while below the maximum.
		/// </summary>
		public const double apRegenInterval = 30;

		public virtual void Save()
		{
			PlayerPrefs.SetString(App.ins.projectName + "UserS", SerializationHelpers.SerializeToContent<S, FullSerializerSerializer>(s));
		}

		/// <summary>
		/// Runs from Awake, so App is found directly rather than through App.ins. With no saved key
		/// the inspector values stay.
		/// </summary>
		public virtual void Load()
		{
			string key = FindObjectOfType<App>().projectName + "UserS";
			if (PlayerPrefs.HasKey(key))
			{
				s = SerializationHelpers.DeserializeFromContent<S, FullSerializerSerializer>(PlayerPrefs.GetString(key));
				if (s.option == null) s.option = new Cynotia.Option();
			}
			StopCoroutine("IEnum_regenActionPoint");
			StartCoroutine("IEnum_regenActionPoint");
		}

		public void ChangeGold(int delta, Action onDone)
		{
			Change(ref s.gold, delta, onDone, JLang.Get("Not enough gold", "골드가 부족합니다."));
		}

		public void ChangeCash(int delta, Action onDone)
		{
			Change(ref s.cash, delta, onDone, JLang.Get("Not enough cash", "캐시가 부족합니다."));
		}

		/// <summary>
		/// A change that would take the balance below zero is refused with a message; otherwise it
		/// is applied, saved, and onDone runs.
		/// </summary>
		void Change(ref int balance, int delta, Action onDone, string refusal)
		{
			if (balance + delta < 0)
			{
				JUi.instance.PopMessage(JUi.MsgType.Error, refusal, 1.5f);
				return;
			}
			balance += delta;
			Save();
			if (onDone != null) onDone();
		}

		public void ChangeActionPoint(int delta)
		{
			RegenActionPoint();
			s.actionPoint = Mathf.Max(0, s.actionPoint + delta);
			Save();
		}

		public void AddKills()
		{
			s.kills++;
			Save();
		}

		public void AddDeaths()
		{
			s.deaths++;
			Save();
		}

		/// <summary>
		/// Adds the points due since nextApArchiveTime, one per interval, up to the maximum. The
		/// lobby sets nextApArchiveTime when a full bar is first spent.
		/// </summary>
		void RegenActionPoint()
		{
			double now = Methods.now;
			if (s.actionPoint >= s.maxActionPoint || now < s.nextApArchiveTime) return;
			int due = 1 + (int)((now - s.nextApArchiveTime) / apRegenInterval);
			s.actionPoint = Math.Min(s.maxActionPoint, s.actionPoint + due);
			s.nextApArchiveTime += due * apRegenInterval;
			Save();
		}

		IEnumerator IEnum_regenActionPoint()
		{
			while (true)
			{
				RegenActionPoint();
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
