/*
 * Checks assorted components in the misc_sandbox scene: a buoy entering and leaving water, motion
 * and sound components, render and background presets, UI scaling to the screen and screenshot
 * capture. Each test starts the scene through Host and drives it with the inherited Run steps,
 * reading components by object path with Get and Go. The capture tests first call Data, which
 * points the application's data path at a fresh temporary folder so the written PNGs can be found,
 * measured with StbImageSharp and then removed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MiscTests : TestBase
{
	/// <summary>
	/// Finds an object by its path under the scene; the tests expect null for an object that is
	/// gone.
	/// </summary>
	static GameObject Go(string path) => Host.Find(path);

	[Fact]
	public void BuoySplashesIntoWaterBobsAtTheSurfaceAndGetsGravityBackOnLeaving()
	{
		Host.Start("misc_sandbox");
		var rb = Get<Rigidbody>("Buoy");
		Assert.Equal(0f, Get<JWater>("Water").topSurfacePosY, 3);
		Run("wait 1");
		Assert.False(rb.useGravity);
		Assert.Equal(1f, rb.drag);
		Assert.NotNull(Go("p_ptcWaterSplash(Clone)"));
		Assert.Equal("splash_big", Get<AudioSource>("One shot audio").clip.name);
		Run("wait 1.5");
		// After 1.5 s more the buoy is below -3 and moving up, so the water is lifting it rather
		// than letting it sink.
		Assert.True(rb.transform.position.y < -3 && rb.velocity.y > 0, "lifted from deep water");
		Run("wait 6");
		var audio = Get<AudioSource>("Buoy");
		// After 6 more seconds it has settled to bob between -3 and -1 with the looping splash
		// sound.
		Assert.InRange(rb.transform.position.y, -3f, -1f);
		Assert.True(audio.isPlaying && audio.loop);
		Assert.Equal("splash_loop", audio.clip.name);
		Assert.NotNull(Go("Buoy/p_ptcWaterSplashLoop(Clone)"));

		// Pulling out restores gravity, drops drag back to 0 and removes the looping splash
		// effect.
		Run("click btn_pullOut");
		Assert.True(rb.useGravity);
		Assert.Equal(0f, rb.drag);
		Assert.Null(Go("Buoy/p_ptcWaterSplashLoop(Clone)"));
	}

	[Fact]
	public void MotionComponentsPushOffFaceTheirWaySpringSpinAndVarySound()
	{
		Host.Start("misc_sandbox");
		Run("wait 1");
		var debris = Get<Rigidbody>("Debris");
		// The upper bound is the length of a vector with all three components at 30, 30 times the
		// square root of 3, about 51.96.
		Assert.InRange(debris.velocity.magnitude, 0.1f, 30 * 1.7321f);
		// A dot product above 0.99 means the debris faces within about 8 degrees of its direction
		// of travel.
		Assert.True(Vector3.Dot(debris.transform.forward, debris.velocity.normalized) > 0.99f);
		Assert.InRange(Get<Rigidbody>("Shard").velocity.magnitude, 0.1f, 10 * 1.7321f);
		var tail = Go("Shard/tail").transform;
		Assert.True(tail.localScale.z > 1 && tail.localScale.x < 1, "stretched along the bone while lagging");
		Assert.True(Vector3.Angle(tail.forward, Vector3.forward) > 1);

		var bullet = Go("Bullet").transform;
		float z = bullet.localEulerAngles.z;
		Run("wait 0.3");
		// Compared to two decimal places, the bullet's z angle must have changed during the 0.3 s
		// wait.
		Assert.NotEqual(z, bullet.localEulerAngles.z, 2);
		var audio = Get<AudioSource>("Bullet");
		var (vol, pitch) = (audio.volume, audio.pitch);
		Run("click btn_reuseBullet");
		Assert.Equal(new[] { "vulcan_hit", "vulcan_hit" }, audio.played);
		Assert.InRange(audio.volume, 0.5f, 0.8f);
		Assert.InRange(audio.pitch, 0.9f, 1.1f);
		// Volume and pitch are drawn again on reuse; this fails only if both came out exactly as
		// before.
		Assert.False(vol == audio.volume && pitch == audio.pitch);
	}

	[Fact]
	public void RenderSettingsQueuesEdgeThresholdAndBackgroundPresets()
	{
		Host.Start("misc_sandbox");
		// One render queue for each material slot, in slot order.
		Assert.Equal(new[] { 3000, 2000 }, Get<Renderer>("RenderQueueObj").sharedMaterials.Select(m => m.renderQueue));
		var edge = Camera.main.GetComponent<EdgeDetectEffect>();
		// The effect's material is a non-public instance property of ImageEffectBase, so it is
		// read by reflection.
		var mat = (Material)typeof(ImageEffectBase).GetProperty("material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(edge);
		// The key is spelt _Treshold, as the shader property is written, and compared to four
		// decimal places.
		Assert.Equal(0.09f, mat.floats["_Treshold"], 4);

		Run("click btn_bg_nebula", "click btn_updateBg");
		var bg = Go("2_bg").transform;
		Assert.Equal(new[] { "planet_blue", "nebula_cloud" }, bg.Cast<Transform>().Select(t => t.name));
		var cloud = bg.Find("nebula_cloud").gameObject;
		Assert.Equal(Color.blue, RenderSettings.fogColor);
		Assert.Equal("Skybox/bg_nebula", RenderSettings.skybox.name);

		Run("click btn_bg_dusk", "click btn_updateBg");
		Assert.Equal(new[] { "nebula_cloud", "planet_red" }, bg.Cast<Transform>().Select(t => t.name));
		// The same nebula_cloud object is kept and moved to the front rather than rebuilt, while
		// planet_blue is replaced by planet_red.
		Assert.Same(cloud, bg.Find("nebula_cloud").gameObject);
		Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
		Assert.Equal(Color.yellow * 0.3f, RenderSettings.ambientLight);
		Assert.Equal(Color.yellow, Get<Light>("Directional Light").color);
		var flare = Get<LensFlare>("Sun");
		Assert.Equal("flare_bg_dusk", flare.flare.name);
		Assert.Equal(200f, flare.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void UiFitsTheScreenAspectAgainst1280x720()
	{
		Host.Start("misc_sandbox");
		Assert.Equal(Vector3.one, Go("UI Root").transform.localScale);
		Assert.Equal(-560f, Go("lb_topLeft").transform.localPosition.x, 3);
		Run("screen 960 720", "load misc_sandbox");
		// 960 / 1280 gives the 0.75 x scale at the same 720 height.
		Assert.Equal(new Vector3(0.75f, 1, 1), Go("UI Root").transform.localScale);
		Assert.False(Get<UIRoot>("UI Root").enabled);
		// The x of -420 is the earlier -560 times 0.75.
		Assert.Equal(new Vector3(-420, 320, 0), Go("lb_topLeft").transform.localPosition);
	}

	/// <summary>
	/// The folder name holds a GUID in N format, 32 hex digits without dashes, so each call gets
	/// its own folder; the data path is set to its Assets subfolder, while the parent is returned,
	/// where SavedScreen.png is expected.
	/// </summary>
	string Data() { var d = Path.Combine(Path.GetTempPath(), "cap_" + Guid.NewGuid().ToString("N")); Application.SetDataPath(Directory.CreateDirectory(Path.Combine(d, "Assets")).FullName); return d; }

	static void AssertPng(string file, int w, int h)
	{
		// The file is decoded only to compare its width and height.
		var img = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(file));
		Assert.Equal((w, h), (img.Width, img.Height));
	}

	[Fact]
	public void KeyCSavesScreenshotByLocaleAndSceneAndTheIcon()
	{
		// The Korean system language is what puts Kor into the screenshot's file name.
		Host.Start("misc_sandbox", RuntimePlatform.WindowsPlayer, SystemLanguage.Korean);
		var dir = Data();
		Run("key C");
		AssertPng(Path.Combine(dir, "Assets", "0_captredImages", "capture_Kor_misc_sandbox.png"), 1280, 720);
		AssertPng(Path.Combine(dir, "SavedScreen.png"), 512, 512);
		Assert.Equal(512, Get<Renderer>("IconCamera/capturedTex").material.mainTexture.width);
		Assert.True(Go("IconCamera/iconFrame").activeSelf);   // the next capture's first pass has the framed view again
		Assert.True(Get<DepthOfField34>("IconCamera").enabled);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void TransparencyCaptureWritesAnAlphaPngAndRestoresTheCamera()
	{
		Host.Start("misc_sandbox");
		var dir = Data();
		var cam = Camera.main;
		Run("click btn_captureAlpha");
		var file = Path.Combine(dir, "transparent.png");
		AssertPng(file, 1280, 720);
		// After the alpha capture the camera's clear flags are back to Skybox and its background
		// is no longer the white used for the capture.
		Assert.Equal(CameraClearFlags.Skybox, cam.clearFlags);
		Assert.NotEqual(Color.white, cam.backgroundColor);
		Directory.Delete(dir, true);
	}

	[Fact]
	public void CaptureIsOffOnAndroid()
	{
		Host.Start("misc_sandbox", RuntimePlatform.Android);
		var dir = Data();
		Run("key C");
		// On Android the screenshot folder is never created, yet SavedScreen.png is still written.
		Assert.False(Directory.Exists(Path.Combine(dir, "Assets", "0_captredImages")));
		Assert.True(File.Exists(Path.Combine(dir, "SavedScreen.png")));
		Directory.Delete(dir, true);
	}
}
