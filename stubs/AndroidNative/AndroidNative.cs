// Stand-in for the Android native plugin family (UnionAssets.FLE events, AdMob, Google Play): plain stand-in, ads load and close, sign-in connects at once; nothing pays, unlocks or removes ads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public readonly string name;
		public readonly object data;
		public readonly EventDispatcher dispatcher;
		public CEvent(string name, object data, EventDispatcher dispatcher) { this.name = name; this.data = data; this.dispatcher = dispatcher; }
	}

	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class EventDispatcher : MonoBehaviour
	{
		readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string eventName, EventHandlerFunction handler) => Add(eventName, handler);
		public void addEventListener(string eventName, DataEventHandlerFunction handler) => Add(eventName, handler);
		public void removeEventListener(string eventName, EventHandlerFunction handler) => Remove(eventName, handler);
		public void removeEventListener(string eventName, DataEventHandlerFunction handler) => Remove(eventName, handler);

		void Add(string n, Delegate h)
		{
			if (!listeners.TryGetValue(n, out var l)) listeners[n] = l = new List<Delegate>();
			if (!l.Contains(h)) l.Add(h);
		}
		void Remove(string n, Delegate h) { if (listeners.TryGetValue(n, out var l)) l.Remove(h); }

		public void dispatch(string eventName, object data = null)
		{
			if (!listeners.TryGetValue(eventName, out var l)) return;
			foreach (var h in l.ToArray())
				if (h is EventHandlerFunction f) f(); else ((DataEventHandlerFunction)h)(new CEvent(eventName, data, this));
		}
	}
}

public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T _instance;

	public static T instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public static bool IsDestroyed => !_instance;
}

public enum GADBannerSize { BANNER }
public enum GoogleGender { Unknown }
public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public interface GoogleMobileAdBanner
{
	int id { get; }
	TextAnchor anchor { get; }
	GADBannerSize size { get; }
	int width { get; }
	int height { get; }
	bool IsLoaded { get; }
	bool IsOnScreen { get; }
	Action<GoogleMobileAdBanner> OnLoadedAction { get; set; }
	void Show();
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	class Banner : GoogleMobileAdBanner
	{
		public int id { get; set; }
		public TextAnchor anchor { get; set; }
		public GADBannerSize size { get; set; }
		public int width => 320;
		public int height => 50;
		public bool IsLoaded { get; set; }
		public bool IsOnScreen { get; set; }
		public Action<GoogleMobileAdBanner> OnLoadedAction { get; set; }
		/// <summary>
		/// Show only marks the banner as on screen in this stub; unlike AdMob, nothing is requested
		/// or drawn.
		/// </summary>
		public void Show() => IsOnScreen = true;
	}

	public string bannerUnitId, interstitialUnitId;
	public GoogleGender gender;
	readonly Dictionary<int, Banner> banners = new Dictionary<int, Banner>();
	int lastId;

	public void Init(string ad_unit_id) => bannerUnitId = ad_unit_id;
	public void SetInterstisialsUnitID(string id) => interstitialUnitId = id;
	public void SetGender(GoogleGender gender) => this.gender = gender;

	// What the player has seen: interstitials started, and "id anchor" of each banner on screen.
	public int interstitialsStarted;
	public string[] bannersOnScreen => banners.Values.Where(b => b.IsOnScreen).Select(b => b.id + " " + b.anchor).ToArray();

	/// <summary>
	/// The interstitial here closes on its own one frame later, with no ad shown, instead of
	/// waiting for the player to dismiss it.
	/// </summary>
	public void StartInterstitialAd() { interstitialsStarted++; StartCoroutine(CloseInterstitial()); }
	IEnumerator CloseInterstitial()
	{
		yield return null;
		dispatch("on_interstitial_ad_closed");
	}

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		var b = new Banner { id = ++lastId, anchor = anchor, size = size };
		banners[b.id] = b;
		StartCoroutine(Load(b));
		return b;
	}
	IEnumerator Load(Banner b)
	{
		yield return null;
		if (!banners.ContainsKey(b.id)) yield break;
		// In this stub a banner never fails to load and appears at once, with no network request.
		b.IsLoaded = b.IsOnScreen = true;
		b.OnLoadedAction?.Invoke(b);
	}

	public void DestroyBanner(int id) => banners.Remove(id);
}

public class GooglePlayerTemplate
{
	public string name { get; internal set; }
	public Texture2D icon => null;
	public string iconImageUrl => string.Empty;
	public bool hasIconImage => false;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	GPConnectionState current;
	// Lives on the singleton, so a reset engine starts signed out.
	public static GPConnectionState state => IsDestroyed ? GPConnectionState.STATE_DISCONNECTED : instance.current;

	public void connect()
	{
		// connect signs in immediately, with no Google Play sign-in flow.
		current = GPConnectionState.STATE_CONNECTED;
		dispatch("player_connected");
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static string hostPlayerName = "Player";
	public GooglePlayerTemplate player => new GooglePlayerTemplate { name = hostPlayerName };

	public void SubmitScoreById(string leaderboardId, int score)
	{
		// The score is only logged here and never sent to Google Play.
		Debug.Log("GooglePlay: score " + score + " submitted to " + leaderboardId);
		dispatch("score_submited", score);
	}

	public void ShowLeaderBoardsUI() => Debug.Log("GooglePlay: leaderboards UI shown");
}
