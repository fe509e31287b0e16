/*
 * Builds the space-ship game's title scene through the Build helpers. It starts from the shared
 * base returned by CynotiaBase, then adds a user-info block, the sign-in manager, a hidden options
 * popup with two sliders, a store-rating button and a start button that loads the lobby. Buttons
 * are wired either to a method name on a component or to a lambda, and each caption gets English
 * and Korean text through LangLabel. The Slider helper at the end makes a UISlider that passes its
 * current value to an action the caller supplies.
 */
using UnityEngine;
using static Build;

public static partial class Scenes
{
	// Space-ship game title: sign-in (LoginManager), profile (UserInfoManager), options popup, store link, start -> lobby.
	static void Cynotia1Title()
	{
		// The lobby name passes through CynotiaBase and Ui to JPopupObject, where it becomes
		// JPopup.lobbySceneName.
		var ui = CynotiaBase("cynotia_2_lobby");
		Label("lb_title", ui, "CYNOTIA");
		Label("lb_version", ui, "ver 1.0");

		var info = Add<UserInfoManager>("UserInfo", ui);
		// These labels start empty and are stored in UserInfoManager's fields, so any text they
		// show is set at run time.
		info.lb_nick = Label("lb_nick", info.transform, "");
		info.lb_level = Label("lb_level", info.transform, "");
		info.lb_userInfo = Label("lb_userInfo", info.transform, "");
		info.tex_userIcon = Add<UITexture>("tex_userIcon", info.transform);
		// The handler is given as a method name on UserInfoManager, so that method must keep this
		// exact name for the button to reach it.
		LangLabel("Label", Button("btn_changeNick", info.transform, info, "OnClick_changeNick").transform, "Change nick", "닉네임 변경");
		LangLabel("Label", Button("btn_ranking", info.transform, info, "OnClick_ranking").transform, "Ranking", "랭킹");

		// Made after UserInfo: on a device the sign-in ends later, so UserInfo starts signed out on the first title (saved name and icon)
		// and shows the Google Play player when the title opens again.
		var login = Add<LoginManager>("LoginManager", ui);
		login.lb_userName = Label("lb_userName", login.transform, "");
		login.uiTex_userIcon = Add<UITexture>("uiTex_userIcon", login.transform);

		var option = Add<Cynotia.PopupOption>("popup_option", ui);
		// Depth 25 draws the options popup above the lower-depth panels. The room list (26) and
		// the create-room popup (27) sit above it.
		Add<UIPanel>(option.gameObject, p => p.depth = 25);
		LangLabel("lb_title", option.transform, "Option", "옵션");
		// Slider returns the UISlider, so PopupOption keeps a reference to each slider while the
		// lambda forwards value changes to it.
		option.slider_lookSpeed = Slider("slider_lookSpeed", option.transform, "Look speed", "회전 속도", v => option.OnValueChange_lookSpeed(v));
		option.slider_lookSmooth = Slider("slider_lookSmooth", option.transform, "Look smoothing", "회전 부드러움", v => option.OnValueChange_lookSmooth(v));
		LangLabel("Label", Button("btn_save", option.transform, option, "OnClick_save").transform, "Save", "저장");
		LangLabel("Label", Button("btn_close", option.transform, option, "OnClick_close").transform, "Close", "닫기");
		// The popup is hidden before btn_option is wired to its Show method, so it stays out of
		// view until that button is pressed.
		Hidden(option.gameObject);
		LangLabel("Label", Button("btn_option", ui, option, "Show").transform, "Option", "옵션");

		// The store button carries JAppLinkManager with its marketUrl. Wire then attaches the
		// component's OnClick_this to the same object.
		var store = Add<JAppLinkManager>("btn_store", ui, j => j.marketUrl = "market://details?id=com.jgames.cynotia");
		LangLabel("Label", Wire(store.gameObject, new EventDelegate(store, "OnClick_this")).transform, "Rate this game", "평가하기");

		// Start uses a lambda rather than a method name. It loads the lobby through App.ins, the
		// App that CynotiaBase created.
		LangLabel("Label", Button("btn_start", ui, () => App.ins.LoadLevel("cynotia_2_lobby")).transform, "Start", "시작");
	}

	/// <summary>
	/// Creates a UISlider under parent with a two-language caption label, and forwards every change
	/// to onChange.
	/// </summary>
	static UISlider Slider(string name, Transform parent, string eng, string kor, System.Action<float> onChange)
	{
		var s = Add<UISlider>(name, parent);
		LangLabel("Label", s.transform, eng, kor);
		// The lambda captures s and reads s.value when the change fires, so onChange receives the
		// new value, not the value at build time.
		s.onChange.Add(new EventDelegate(() => onChange(s.value)));
		return s;
	}
}
