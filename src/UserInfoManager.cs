/*
 * Fills the profile panel with the player's name and icon, and links the ranking button to the
 * Google Play leaderboard. Start uses the Google Play profile when the player is connected, and
 * otherwise the locally saved name, downloading the icon if a URL is set. It then subscribes to
 * the score submission event, and OnDestroy removes that subscription. OnClick_ranking submits the
 * kill count, and onScoreSubmited opens the leaderboard UI when the submit event arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public class UserInfoManager : MonoBehaviour {

    public UILabel	lb_nick;
    public UILabel	lb_level;
    public UILabel	lb_userInfo;
    public UITexture tex_userIcon;



    /// <summary>
    /// Start runs as a coroutine so it can wait for the icon download.
    /// </summary>
    IEnumerator Start(){
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED){
			lb_nick.text = SA_Singleton<GooglePlayManager>.instance.player.name;
			tex_userIcon.mainTexture = SA_Singleton<GooglePlayManager>.instance.player.icon;
		} else {
            lb_nick.text = Cynotia.User.ins.s.userName;
            if (Cynotia.User.ins.s.userIconUrl != null && Cynotia.User.ins.s.userIconUrl != string.Empty) {
                WWW www = new WWW(Cynotia.User.ins.s.userIconUrl);
                yield return www;
                // If the download fails, the icon texture is left unchanged.
                if (string.IsNullOrEmpty(www.error))
                    tex_userIcon.mainTexture = www.texture;
            }
		}

		// The listener is added only after any icon download has finished.
		SA_Singleton<GooglePlayManager>.instance.addEventListener ("score_submited" , onScoreSubmited);
	}

	void OnDestroy() {
		// The singleton is checked first so that removal is skipped when the singleton no longer
		// exists.
		if(SA_Singleton<GooglePlayManager>.instance) {
			SA_Singleton<GooglePlayManager>.instance.removeEventListener ("score_submited" , onScoreSubmited);
		}
	}


    public void OnClick_changeNick() {
        // The text field allows at most 16 characters, uses Username validation and is prefilled
        // with the current name. Only the confirm callback saves the new name and updates the
        // label.
        JPopup.instance.ShowTextField(16, UIInput.Validation.Username, "Change Nick", Cynotia.User.ins.s.userName,
            delegate {
                Cynotia.User.ins.s.userName = JPopup.instance.textInTextField;
                Cynotia.User.ins.Save();
                lb_nick.text = Cynotia.User.ins.s.userName;
            },
            delegate {});
    }


	public void OnClick_ranking() {
		SA_Singleton<GooglePlayManager>.instance.SubmitScoreById ("YOUR_LEADERBOARD_ID", Cynotia.User.ins.s.kills);	
		Debug.Log("UnityJ : OnClick_ranking...");
	}

	void onScoreSubmited(CEvent e) {		
		SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI ();
		Debug.Log("UnityJ : onScoreSubmited...");
	}

}
