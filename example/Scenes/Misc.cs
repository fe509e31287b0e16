using System.Collections.Generic;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	// Small behaviours and developer tools on their own: water, motion, render settings, screen fit, capture (key C).
	static void MiscSandbox()
	{
		var ui = CynotiaBase("cynotia_2_lobby");

		// Water: a trigger volume on the water layer (4); JWater finds the top (y = 0) of a gauge on that layer straight below
		// its raycast (the stand-in's raycasts skip triggers, and a solid surface would hold the buoy up); a buoy falls in beside it.
		GameObject Fx(string n) => Asset(Add<ParticleSystem>(n, null).gameObject);
		var water = Go("Water"); water.layer = 4;
		Add<BoxCollider>(water, c => { c.isTrigger = true; c.size = new Vector3(30, 10, 30); c.center = new Vector3(0, -5, 0); });
		Add<BoxCollider>("gauge", water.transform, c => c.size = new Vector3(1, 0.1f, 1)).transform.localPosition = new Vector3(0, -0.05f, 0);
		Add<JWater>(water, w => { w.layerMask_forTopSurfacePosY = 1 << 4; w.p_ptcWaterSplash = Fx("p_ptcWaterSplash"); w.audip_splashBig = Clip("splash_big"); w.audio_underWater = Clip("under_water"); });
		var buoy = Go("Buoy", null, typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource));
		buoy.transform.position = new Vector3(8, 3, 0);
		buoy.GetComponent<Rigidbody>().mass = 2;
		Add<JWaterObject>(buoy, o =>
		{
			o.p_ptcWaterSplash = Fx("p_ptcWaterSplash"); o.p_ptcWaterSplashLoop = Fx("p_ptcWaterSplashLoop");
			o.audip_splashBig = Clip("splash_big"); o.audio_underWater = Clip("under_water"); o.audio_waterSplahsLoop = Clip("splash_loop");
		});
		LangLabel("Label", Button("btn_pullOut", ui, () => { buoy.transform.position = new Vector3(8, 8, 0); buoy.rigidbody.velocity = Vector3.zero; }).transform, "Pull the buoy out", "부표 건지기");

		// Motion: drifting debris facing its way, a shard pushed off with a springy tail, a vulcan bullet reused by a pool.
		var debris = Go("Debris", null, typeof(Rigidbody), typeof(JFloatingObj), typeof(FaceToVelocityDir));
		var shard = Go("Shard", null, typeof(Rigidbody), typeof(AddForceAtStart));
		foreach (var g in new[] { debris, shard }) { g.rigidbody.useGravity = false; g.transform.position = new Vector3(0, 50, 0); }
		Add<jiggleBone>("tail", shard.transform, j => j.debugMode = false);
		var bullet = Go("Bullet", null, typeof(AudioSource), typeof(JBullet_vulcan));
		bullet.GetComponent<AudioSource>().clip = Clip("vulcan_hit");
		Add<AudioControl>(bullet, a => { a.volume = new J.MinMax { min = 0.5f, max = 0.8f }; a.pitch = new J.MinMax { min = 0.9f, max = 1.1f }; });
		LangLabel("Label", Button("btn_reuseBullet", ui, () => { bullet.SetActive(false); bullet.SetActive(true); }).transform, "Reuse bullet", "총알 재사용");

		// Render settings: queues, an edge effect on the main camera, background presets applied under "2_bg".
		var rq = Add<Renderer>("RenderQueueObj", null, r => r.sharedMaterials = new[] { new Material("Transparent/Diffuse"), new Material("Diffuse") });
		Add<SetRenderQueue>(rq.gameObject);
		Add<EdgeDetectEffect>(Camera.main.gameObject, e => e.threshold = 0.3f);
		Go("2_bg");
		var light = Add<Light>("Directional Light", null);
		var flare = Add<LensFlare>("Sun", null);
		var mgr = Add<BackGroundManager>("BackGroundManager", null, m => { m.mainLight = light; m.mainFlare = flare; m.ins_bgObjs = new List<GameObject>(); });
		BackGround Preset(string n, Color fog, Color tint, params string[] objs) => Asset(Add<BackGround>(n, null, b =>
		{
			b.fogColor = fog; b.fogStartDistance = 200; b.fogEndDistance = 5000; b.ambientLightColor = tint * 0.3f;
			b.skyBox = new Material("Skybox/" + n); b.ps_bg = new List<GameObject>(System.Array.ConvertAll(objs, o => Asset(Add<TextMesh>(o, null, t => t.text = o).gameObject)));
			b.lightColor = tint; b.lightIntensity = 0.8f; b.lightAngle = new Vector3(30, 45, 0);
			b.flare = new Flare { name = "flare_" + n }; b.flareColor = tint; b.flareBrightness = 0.6f; b.flareAngle = new Vector3(10, 200, 0);
		}).gameObject).GetComponent<BackGround>();
		var presets = new[] { Preset("bg_nebula", Color.blue, Color.cyan, "planet_blue", "nebula_cloud"), Preset("bg_dusk", Color.red, Color.yellow, "planet_red", "nebula_cloud") };
		foreach (var p in presets) Button("btn_" + p.name, ui, () => mgr.bg = p, p.name);   // what dragging a preset into the inspector does
		Button("btn_updateBg", ui, mgr, "UpdateBg", "UpdateBg");                             // the inspector button

		// Screen fit against 1280x720 (try "screen 960 720" then "load misc_sandbox").
		Add<JUiRootAutoResolutionFit>(ui.gameObject);
		var corner = Label("lb_topLeft", ui, "Sandbox").gameObject;
		corner.transform.localPosition = new Vector3(-560, 320, 0);
		Add<JUiAutoPositionForMultiResolution>(corner);

		// Capture: key C saves a screenshot (JCapture) and renders the icon to SavedScreen.png (JIconMaker).
		Go("Capture", null, typeof(JCapture));
		var icon = Go("IconCamera", null, typeof(Camera), typeof(DepthOfField34));
		var tex = Add<Renderer>("capturedTex", icon.transform); tex.gameObject.tag = "JIconMaker";
		Add<JIconMaker>(icon, j => { j.obj_forCapturedTex = tex.gameObject; j.obj_iconFrame = Add<Renderer>("iconFrame", icon.transform).gameObject; j.targetResolution = 512; });
		Button("btn_captureAlpha", ui, () =>
		{
			string png = Application.dataPath + "/../transparent.png";
			zzTransparencyCapture.captureScreenshot(png);
			Debug.Log("saved " + png);
		}, "Transparent capture");
	}
}
