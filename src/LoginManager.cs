/*
 * Starts a Google Play sign-in unless already connected, listening for the player_connected event.
 * On that event it shows the player's name, icon flag, icon URL and icon texture where those
 * widgets are assigned. It then copies the name and icon URL into the user's saved data.
 */
using UnityEngine;

public class LoginManager : MonoBehaviour {

	public UILabel lb_userName;
	public UITexture uiTex_userIcon;

	void Start () {
		if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			
			SA_Singleton<GooglePlayConnection>.instance.addEventListener( "player_connected", OnPlayerConnected );
			SA_Singleton<GooglePlayConnection>.instance.connect();
			
			Debug.Log("UnityJ : GooglePlayConnection.instance.connect ()");
		}
	}
	
	void OnDestroy(){
		// The listener is removed only while the connection singleton still exists, so teardown
		// order does not matter.
		if(!SA_Singleton<GooglePlayConnection>.IsDestroyed){
			SA_Singleton<GooglePlayConnection>.instance.removeEventListener( "player_connected", OnPlayerConnected );
		}
	}
	
	void OnPlayerConnected() {
		Debug.Log("UnityJ : OnPlayerConnected "+ SA_Singleton<GooglePlayManager>.instance.player.name);
		// Unity's object truth test skips an unassigned label or texture.
		if(lb_userName) {
			lb_userName.text = SA_Singleton<GooglePlayManager>.instance.player.name+"/"+SA_Singleton<GooglePlayManager>.instance.player.hasIconImage+"/"+SA_Singleton<GooglePlayManager>.instance.player.iconImageUrl;
		}
		if(uiTex_userIcon) {
			uiTex_userIcon.mainTexture = SA_Singleton<GooglePlayManager>.instance.player.icon;
		}
		Cynotia.User.ins.s.userName = SA_Singleton<GooglePlayManager>.instance.player.name;
		Cynotia.User.ins.s.userIconUrl = SA_Singleton<GooglePlayManager>.instance.player.iconImageUrl;
	}
}
