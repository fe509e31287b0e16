/*
 * Opens marketUrl through the platform's URL handler when OnClick_this is called.
 */
using UnityEngine;

public class JAppLinkManager : MonoBehaviour {

	public string marketUrl;

	public void OnClick_this(){
		print ("OnClick_this");

		Application.OpenURL(marketUrl);
	}
}
