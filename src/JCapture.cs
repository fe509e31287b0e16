/*
 * Saves a screenshot whenever C is pressed, from one instance kept across scenes. On Android the
 * instance disables itself in Awake, so Start never runs there.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class JCapture : MonoBehaviour {
	public static JCapture instance;

	void Awake () {
		if (instance){
			Destroy(this.gameObject);
			return;
		} else {
			instance = this;
			if(Application.platform == RuntimePlatform.Android){
				Debug.Log("AltaVan : it's android!");
				enabled = false;
			} else {
				DontDestroyOnLoad(this.gameObject);
			}
		}
	}

	IEnumerator Start () {
		while(true){
			if (Input.GetKeyDown(KeyCode.C)) {
				string path = Application.dataPath + "/0_captredImages";
				MakeFolderIfNotExist(path);
				
				// Needs App.ins; the file name holds only locale and scene, so a second capture in
				// the same scene and locale overwrites the first.
				Application.CaptureScreenshot(path + "/capture_" + App.ins.locale.ToString() + "_" + Application.loadedLevelName +".png");
				print ("capture");
			}
			yield return null;
		}
	}
	
	void MakeFolderIfNotExist (string path) {
		if(!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
			print(path + " not exist. One folder generated.");
		} else {
			print(path + " exist.");
		}
	}
}
