/*
 * Holds one look for a scene: fog, ambient colour, skybox, background prefabs, main light and lens
 * flare settings. BackGroundManager.UpdateBg copies these into RenderSettings and scene objects,
 * and this class has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class BackGround :  BaseBehavior<FullSerializerSerializer> {

	public FogMode fogMode = FogMode.Linear;
	public float fogDensity = 0.001f;
	public Color fogColor;
	public float fogStartDistance = 100;
	public float fogEndDistance = 10000;
	
	public Color ambientLightColor;

	public Material skyBox;
	
	public List<GameObject> ps_bg;
	
	public Color lightColor;
	public float lightIntensity;
	public Vector3 lightAngle;

	public Flare flare;
	public Color flareColor;
	public float flareBrightness;
	public float flareFadeSpeed = 2;
	public Vector3 flareAngle;
}
