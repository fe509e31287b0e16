/*
 * Keeps one App that survives scene loads as the static ins, sets locale, frame rate and sleep
 * policy at startup, and hides scene changes behind a fade panel. LoadLevel(sceneName) covers the
 * screen with a random loading message and loads the scene once the cover tween ends;
 * OnLevelWasLoaded then uncovers a new panel that shows the same message, kept in explainMsg
 * across the load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FullInspector;

[System.Serializable]
public class Money {
	public Texture2D icon; 
	public List<JLangData> names;

	/// <summary>
	/// Text for the current locale, picked from names by JLang.GetString.
	/// </summary>
	[HideInInspector]public string name { get { return JLang.GetString(names); } }
}


public class App : BaseBehavior<FullSerializerSerializer>{

	public string projectName;
	public Locale locale;
	public string url_market;
	public float version;

	[System.Serializable]
	public class R{
		public Money gold;
		public Money cash;
	}
	public R r;

	public bool isOnlineGame;
	[InspectorShowIf("isOnlineGame")]public bool useTestServer;
	[InspectorShowIf("isOnlineGame")]public bool isOffLineMode;
	[InspectorShowIf("isOnlineGame")]public string testServerAppId;
	[InspectorShowIf("isOnlineGame")]public string mainServerAppId;
	[InspectorShowIf("isOnlineGame")]public string serverVersion;

	[System.Serializable]
	public class LoadingMsg {
		public List<JLangData> msgs;
	}

	public List<LoadingMsg> loadingMsgs;

	[HideInInspector]public string nextSceneName;
	
	[HideInInspector]public static App ins;
	private int insId;

	public GameObject p_panelFadeScreen;
	private string explainMsg;

	public enum Locale {
		Eng,
		Kor,
		Jap,
		Spa,
		Rus,
		Fra,
		Ger
	}

	public bool isBeta = true;
	public bool isAutoLocal = true;
	public Vector2 targetResolution = new Vector2(1280, 720);

	protected override void Awake(){
		base.Awake();

		// Only the Windows player and Android get a 40 fps cap and a 0.03 s physics step; other
		// platforms keep their defaults.
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android){
			Application.targetFrameRate = 40;
			Time.fixedDeltaTime = 0.03f;
		}
		
		if(ins){
			Destroy(this.gameObject);
		} else {
			ins = this;
		}
		// Unlisted system languages fall back to Eng; with isAutoLocal off, the locale set in the
		// inspector stands.
		if(isAutoLocal){
			switch(Application.systemLanguage.ToString()){
			case "Korean" : locale = Locale.Kor; break;
			case "English" : locale = Locale.Eng; break;
			case "Spanish" : locale = Locale.Spa; break;
			case "Russian" : locale = Locale.Rus; break;
			case "Japanese" : locale = Locale.Jap; break;
			case "French" : locale = Locale.Fra; break;
			case "German" : locale = Locale.Ger; break;
			default : locale = Locale.Eng; break;
			}
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
	}
	
	void Start () {
		DontDestroyOnLoad(this.gameObject);
		insId = gameObject.GetInstanceID();

		FadeInOut(true);
	}
	
	void OnLevelWasLoaded(int level){

		// insId stays 0 until Start has run, so only a started App uncovers the screen after a
		// load.
		if(insId != 0){
			FadeInOut(true);
		}
	}
	
	private void FadeInOut (bool isFadeIn){

		// The panel is parented under the scene's UIRoot, so every scene that fades must contain
		// one.
		GameObject panel = Instantiate(p_panelFadeScreen) as GameObject;
		panel.transform.parent = FindObjectOfType<UIRoot>().transform;
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		UIPanel uiPanel = panel.GetComponent<UIPanel>();
		
		if(isFadeIn){
			UILabel lb_fade = panel.transform.FindChild("Sprite_fadeScreen/Label_explain").GetComponent<UILabel>();
			lb_fade.text = explainMsg;
			LeanTween.value(panel, (float t)=>{ uiPanel.alpha = t;}, 1,0,1);
			Destroy(panel, 1);
			
		} else {
			uiPanel.alpha = 0;
			UILabel lb_fade = panel.transform.FindChild("Sprite_fadeScreen/Label_explain").GetComponent<UILabel>();
			// loadingMsgs must not be empty: the int Random.Range excludes its upper bound, so 3
			// entries give index 0, 1 or 2.
			explainMsg = JLang.GetString(loadingMsgs[Random.Range(0,loadingMsgs.Count)].msgs);
			lb_fade.text = explainMsg;
			LeanTween.value(panel, (float t)=>{ uiPanel.alpha = t;}, 0,1,0.5f);
		}
	}
	
	public void LoadLevel(string sceneName){
		FadeInOut(false);
		// The 0.5 s wait matches the 0.5 s cover tween, so the scene starts loading once the panel
		// is opaque.
		StartCoroutine( IEnum_loadLevel(sceneName, 0.5f));
	}
	
	public void LoadLevel(string sceneName, float delay){
		StartCoroutine( IEnum_loadLevel(sceneName, delay));
	}
	
	
	private IEnumerator IEnum_loadLevel(string sceneName, float delay){
		yield return new WaitForSeconds(delay);
		Application.LoadLevelAsync(sceneName);
	}

}
