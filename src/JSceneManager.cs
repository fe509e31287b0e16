/*
 * Persistent singleton that looks up a SceneInfo for the loaded scene by name and applies that
 * scene's background music and, on Android, its AdMob banner and interstitial settings. Awake
 * keeps the first instance across scene loads and destroys later copies. On Android, Start sets up
 * the ad controller and then runs OnLevelWasLoaded for the first scene itself. Update and the ad
 * callbacks set isBannerClicked, isBannerLoaded and isInterstisialAdsOpen, and OnApplicationPause
 * reads them to decide whether to keep the Photon connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

public class JSceneManager : BaseBehavior<FullSerializerSerializer>
{
    /// <summary>
    /// Per-scene settings, matched to the loaded scene by sceneName; List.Find returns the first
    /// matching entry, so a later duplicate name is ignored.
    /// </summary>
    [Serializable]
    public class SceneInfo
    {
        public string sceneName;
        public bool hasBanner;
        /// <summary>
        /// Anchor and size are compared with the live banner to decide whether to show it again or
        /// to rebuild it.
        /// </summary>
        [InspectorShowIf("hasBanner")]
        public TextAnchor bannerAnchor;
        [InspectorShowIf("hasBanner")]
        public GADBannerSize bannerSize = GADBannerSize.BANNER;
        public bool hasSmartBanner;
        [InspectorShowIf("hasSmartBanner")]
        public TextAnchor smartBannerAnchor;
        public bool hasInterstisialAdsOnSceneStart;

        public AudioClip bgmClip;
        /// <summary>
        /// Target volume. OnLevelWasLoaded fades to it over one second when it differs from the
        /// current volume.
        /// </summary>
        public float bgmVolume;


    }
    public string MY_BANNERS_AD_UNIT_ID;
    public string MY_INTERSTISIALS_AD_UNIT_ID;

    private GoogleMobileAdBanner banner;
    [HideInInspector]
    public bool isInterstisialAdsOpen;
    [HideInInspector]
    public bool isBannerClicked;
    [HideInInspector]
    public bool isBannerLoaded;

    public List<SceneInfo> sceneInfos;

    /// <summary>
    /// The first Awake sets this; later copies find it non-null and destroy themselves.
    /// </summary>
    public static JSceneManager instance;

    bool isBgmInit = false;

    protected override void Awake()
    {
        base.Awake();

        // A second manager, for example from reloading the scene that holds one, is destroyed
        // before it can replace the static instance.
        if( instance )
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Keeping the object across loads is what lets the banner, the music and the flags carry
        // from one scene to the next.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            SA_Singleton<AndroidAdMobController>.instance.Init(MY_BANNERS_AD_UNIT_ID);
            SA_Singleton<AndroidAdMobController>.instance.SetInterstisialsUnitID(MY_INTERSTISIALS_AD_UNIT_ID);
            SA_Singleton<AndroidAdMobController>.instance.SetGender(GoogleGender.Unknown);

            // The closed listener clears isInterstisialAdsOpen, so a pause after the ad closes
            // disconnects again.
            SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);

            Debug.Log("UnityJJJ : first scene OnLevelWasLoaded execute");
            // Called by hand for the first scene; the method never reads its argument.
            StartCoroutine(OnLevelWasLoaded(0));
        }

        // An empty list returns here. On Android the coroutine above has already run up to its
        // first yield, found no entry and started fading the volume to zero.
        if (sceneInfos.Count <= 0)
        {
            print("sceneInfos 지워졌음...");
            return;
        }
        
        // Start assigns the clip directly with no fade, which gives OnLevelWasLoaded a non-null
        // audio.clip to compare against on later loads.
        var info = sceneInfos.Find(x => x.sceneName == Application.loadedLevelName );
        if (info != null)
        {
            audio.clip = info.bgmClip;
            audio.volume = info.bgmVolume;
            audio.Play();
            isBgmInit = true;
        }
    }

    /// <summary>
    /// Sets the open flag before starting the ad, so a pause caused by the ad keeps the Photon
    /// connection. Removing the listener before adding it keeps repeated calls from registering the
    /// handler twice.
    /// </summary>
    public void ShowInterstisialAds()
    {
        isInterstisialAdsOpen = true;
        SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
        SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
    }

    void Update()
    {
        // Touches are tested only after a banner has loaded, because the test reads the banner's
        // width and height.
        if (isBannerLoaded)
        {
            if (Input.touchCount > 0) // 터치가 일어난 경우
            {

                for (int i = 0; i < Input.touchCount; i++)
                {
                    var position = Input.touches[i].position;
                    // The hit test treats the banner as the top-right rectangle of the screen,
                    // since touch positions start at the bottom-left. On a 1280x720 screen with a
                    // 320x50 banner, a touch at (1000, 700) counts and one at (900, 700) does not.
                    if (position.x > Screen.width - banner.width)
                    {
                        if (position.y > Screen.height - banner.height)
                        {
                            // The flag stays set until the app resumes, or until the banner is
                            // rebuilt or removed.
                            isBannerClicked = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches the active scene by name and ignores level. Music changes only when a clip is
    /// already assigned: a different clip restarts playback at once, and a different volume fades
    /// over one second. After one frame, unless ads are removed, Android banners are created,
    /// shown, rebuilt or destroyed to match the entry, and an interstitial may open. A scene with
    /// no entry fades the music to zero over two seconds.
    /// </summary>
    IEnumerator OnLevelWasLoaded(int level)
    {
        var info = sceneInfos.Find(x => x.sceneName == Application.loadedLevelName);
        if (info != null)
        {
            if (audio.clip)
            {
                // Clips are compared by name, so two scenes that share a clip keep it playing
                // without a restart.
                if (info.bgmClip && audio.clip.name != info.bgmClip.name)
                {

                    audio.enabled = true;
                    audio.clip = info.bgmClip;
                    audio.volume = info.bgmVolume;

                    audio.Play();
                }

                // Also reached after a clip switch, but there the volume was just set, so no fade
                // runs.
                if (audio.volume != info.bgmVolume)
                {
                    var currentVolume = audio.volume;

                    LeanTween.value(gameObject, (v) =>
                    {
                        audio.volume = v;
                    }, currentVolume, info.bgmVolume, 1);
                }
            }

            yield return null;
            // Ads are skipped when either user object reports them removed; Cynotia.User is
            // checked first, and TpsUser only when Cynotia.User is absent.
            if (!(Cynotia.User.ins ? Cynotia.User.ins.s.isAdRemoved : TpsUser.ins && TpsUser.ins.isRemoveAds))
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    if (banner != null)
                    {
                        // An existing banner must finish loading before it is shown, kept or
                        // destroyed. The loop checks once per frame and has no time limit.
                        while (true)
                        {
                            if (banner.IsLoaded) break;
                            yield return null;
                        }
                    }

                    if (info.hasBanner)
                    {
                        if (banner == null)// 생성 = 없으니까
                        {
                            // The new banner's OnLoadedAction sets isBannerLoaded, which Update
                            // needs before it hit-tests touches.
                            banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(info.bannerAnchor, info.bannerSize);
                            banner.OnLoadedAction += OnLoadedAction;
                        }
                        else
                        {
                            if (banner.anchor == info.bannerAnchor && banner.size == info.bannerSize) // 보이게만 = 동일 사이즈
                            {
                                if (!banner.IsOnScreen)
                                    banner.Show();
                            }
                            else // 파괴후 재생성 
                            {
                                SA_Singleton<AndroidAdMobController>.instance.DestroyBanner(banner.id);
                                // Clearing the flags stops Update from hit-testing with the old
                                // banner's size until the new banner loads.
                                isBannerLoaded = false;
                                isBannerClicked = false;

                                banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner(info.bannerAnchor, info.bannerSize);
                                banner.OnLoadedAction += OnLoadedAction;
                            }
                        }
                    }
                    else if (!info.hasBanner)
                    {
                        if (banner != null)
                            SA_Singleton<AndroidAdMobController>.instance.DestroyBanner(banner.id);
                        isBannerLoaded = false;
                        isBannerClicked = false;
                        banner = null;
                    }

                    if (info.hasInterstisialAdsOnSceneStart)
                    {
                        isInterstisialAdsOpen = true;
                        SA_Singleton<AndroidAdMobController>.instance.StartInterstitialAd();
                        SA_Singleton<AndroidAdMobController>.instance.removeEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
                        SA_Singleton<AndroidAdMobController>.instance.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
                    }
                }
            }
        }
        else
        {
            // No entry for this scene: the volume fades to zero over two seconds, and the clip is
            // left playing.
            var currentVolume = audio.volume;
            LeanTween.value(gameObject, (v) =>
            {
                audio.volume = v;
            }, currentVolume, 0, 2);
        }
    }

    /// <summary>
    /// Runs when a banner finishes loading. It also resets the click flag, so a touch on an earlier
    /// banner is not carried over.
    /// </summary>
    void OnLoadedAction(GoogleMobileAdBanner banner)
    {
        Debug.Log("UnityJ : banner size - " + banner.width + "/" + banner.height);
        isBannerLoaded = true;
        isBannerClicked = false;
    }

    void OnInterstisialsClosed()
    {
        Debug.Log("UnityAdmob : iterstitalsClosed -> isInterstisialAdsOpen를 false로 돌림");
        isInterstisialAdsOpen = false;
    }

    /// <summary>
    /// Leaving the app drops the Photon connection unless the pause came from a banner touch or an
    /// open interstitial ad. Coming back clears the banner touch, so a later exit drops it again.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (isBannerClicked || isInterstisialAdsOpen) // 배너를 누르거나 전면광고가 켜지면 
        {
            Debug.Log("UnityAdmob : OnApplicationPause - 배너가 클릭되거나 전면광고가 뜸. 접속 안끊는다.");
        }
        else // 나갔을 때
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
        } 
        if (!pauseStatus)
            isBannerClicked = false;
    }
}
