/*
 * Renders icon images from the camera on this object. On start it sets the first material of every
 * renderer not tagged JIconMaker to queue 3000 through SetRenderQueue. Then each C press renders a
 * 512 by 512 preview onto obj_forCapturedTex and saves a second render.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class JIconMaker : MonoBehaviour {

	public GameObject obj_forCapturedTex;
	public GameObject obj_iconFrame;

	public int targetResolution;

	IEnumerator Start () {
		Renderer[] renderers = FindObjectsOfType<Renderer>();
		foreach (var renderer in renderers)  {
			// Objects tagged JIconMaker keep their render queue; they are only logged.
			if(renderer.gameObject.tag != "JIconMaker") {
				renderer.gameObject.AddComponent<SetRenderQueue>();				
			} else {
				print (renderer.gameObject.name);
			}
		}

		while(true){
			if (Input.GetKeyDown(KeyCode.C)) {
				print ("capture");

				var tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
				var rt = new RenderTexture(512, 512, 24);
				// ReadPixels copies from RenderTexture.active, so the camera renders into rt and
				// rt is made active before the read; both are reset afterwards so the camera draws
				// to the screen again.
				camera.targetTexture = rt;
				camera.Render();
				RenderTexture.active = rt;
				tex.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
				tex.Apply();
				obj_forCapturedTex.renderer.material.mainTexture = tex;
				obj_forCapturedTex.transform.localPosition = new Vector3(0,0,0.047f);
				camera.targetTexture = null;
				RenderTexture.active = null;
				DestroyImmediate(rt);

				// Second pass, without depth of field or frame, keeps alpha (ARGB32) and is
				// written as SavedScreen.png, one folder above Assets; both come back after it.
				GetComponent<DepthOfField34>().enabled = false;
				obj_iconFrame.SetActive(false);

				tex = new Texture2D(512, 512, TextureFormat.ARGB32, false);
				rt = new RenderTexture(512, 512, 24);
				camera.targetTexture = rt;
				camera.Render();
				RenderTexture.active = rt;
				tex.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
				tex.Apply();

				
				System.IO.File.WriteAllBytes(Application.dataPath + "/../SavedScreen.png", tex.EncodeToPNG());

				camera.targetTexture = null;
				RenderTexture.active = null;
				DestroyImmediate(rt);
				GetComponent<DepthOfField34>().enabled = true;
				obj_iconFrame.SetActive(true);
			}
			
			yield return null;
		}
	}
}
