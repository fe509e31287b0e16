/*
 * Applies the BackGround in bg to the scene when the inspector button is pressed: render settings,
 * the set of instantiated background objects, the main light and the flare.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class BackGroundManager : BaseBehavior<FullSerializerSerializer> {

	public BackGround bg;
	public Light mainLight;
	public LensFlare mainFlare;
	
	public List<GameObject> ins_bgObjs;	//instantiated
	
	[InspectorButton("UpdateBg")]
	void UpdateBg(){
		
		RenderSettings.ambientLight = bg.ambientLightColor;
		RenderSettings.fogMode = bg.fogMode;
		RenderSettings.fogDensity = bg.fogDensity;
		RenderSettings.fogColor = bg.fogColor;
		
		RenderSettings.fogStartDistance = bg.fogStartDistance;
		RenderSettings.fogEndDistance = bg.fogEndDistance;
		
		RenderSettings.skybox = bg.skyBox;
		
		// Objects whose name no longer matches any prefab in bg.ps_bg are removed; i is stepped
		// back because Remove shifts the next item into slot i.
		for(int i = 0; i < ins_bgObjs.Count; i++){
			if(!bg.ps_bg.Exists(x=>x.name == ins_bgObjs[i].name)){
				GameObject temp = ins_bgObjs[i];
				ins_bgObjs.Remove(temp);
				DestroyImmediate(temp);
				i--;
			}
		}
		
		foreach(GameObject go in bg.ps_bg){
			// A prefab is skipped if any scene object already bears its name; copies take the
			// prefab name so later runs match them, and an object named 2_bg must exist to parent
			// them.
			if(GameObject.Find(go.name) == null){
				
				GameObject ins_bgObj = Instantiate(go) as GameObject;
				
				ins_bgObj.name = go.name;
				ins_bgObj.transform.parent = GameObject.Find("2_bg").transform;
				
				ins_bgObjs.Add(ins_bgObj);
				
			}
		}
		
		
		mainLight.color = bg.lightColor;
		mainLight.intensity = bg.lightIntensity;
		mainLight.transform.eulerAngles = bg.lightAngle;
		
		mainFlare.flare = bg.flare;
		mainFlare.color = bg.flareColor;
		mainFlare.brightness = bg.flareBrightness;
		mainFlare.fadeSpeed = bg.flareFadeSpeed;
		mainFlare.transform.eulerAngles = bg.flareAngle;
	}
}
