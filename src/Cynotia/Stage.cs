using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Cynotia
{
	/// <summary>
	/// One playable stage: s is the saved progress, s1 the scene/room settings (also sent as the
	/// room's "content"), the rest prices, limits and the upgrades bought with gold.
	/// </summary>
	[Serializable]
	public class Stage
	{
		[Serializable]
		public class S
		{
			public bool isPurchased;
			public double lastPlayTime;
		}

		[Serializable]
		public class S1
		{
			public string sceneName;
			public int maxPlayers = 8;
			public float roundDuration = 300;
			public string photonRoomName;
			public string roomTitle;
			public string pw;
			public int requiredLv;
			public ObjectiveOfS1.ModeName mode;
		}

		public class ObjectiveOfS1
		{
			public enum ModeName
			{
				Mission,
				TeamDeathMatch,
			}
		}

		public S s = new S();
		public S1 s1 = new S1();

		public int openPrice_gold;
		public int openPrice_cash;

		/// <summary>
		/// Mission time limit and replay cooldown, in seconds. trialInterval must stay above 0.
		/// </summary>
		public float timeLimit = 180;
		public float trialInterval = 600;
		public int upCost_missionTimeLimt = 100;
		public int upCost_trialInterval = 100;
		const float investStep_missionTimeLimit = 10;
		const float investStep_trialInterval = 30;
		const float minTrialInterval = 30;

		public List<ItemInfo.Type> allowedItemsTypes = new List<ItemInfo.Type>();
		public ItemInfo.Type firstSelectedItemType;

		public float Invest_missionTimeLimit()
		{
			timeLimit += investStep_missionTimeLimit;
			return timeLimit;
		}

		public float Invest_trialInterval()
		{
			trialInterval = Mathf.Max(minTrialInterval, trialInterval - investStep_trialInterval);
			return trialInterval;
		}

		/// <summary>
		/// "isPurchased/lastPlayTime/timeLimit/trialInterval"; Tile puts the tile coordinate and a
		/// '/' in front.
		/// </summary>
		public string GetSaveData()
		{
			var c = CultureInfo.InvariantCulture;
			return s.isPurchased + "/" + s.lastPlayTime.ToString("R", c) + "/" + timeLimit.ToString("R", c) + "/" + trialInterval.ToString("R", c);
		}

		/// <summary>
		/// Takes the whole saved string, coordinate first (skipped); an empty string keeps the
		/// defaults.
		/// </summary>
		public void InitFromSavedData(string data)
		{
			if (string.IsNullOrEmpty(data)) return;
			var c = CultureInfo.InvariantCulture;
			var f = data.Split('/');
			s.isPurchased = bool.Parse(f[1]);
			s.lastPlayTime = double.Parse(f[2], c);
			timeLimit = float.Parse(f[3], c);
			trialInterval = float.Parse(f[4], c);
		}
	}
}
