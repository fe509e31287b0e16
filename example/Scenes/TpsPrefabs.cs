/*
 * Builds the shooter's prefabs and registers them under Resources paths. It first sets which layer
 * pairs never collide, then creates one character per TpsCharacterInfo and one weapon per ItemInfo
 * found in Resources data. The spark, explosion, bullet, shotgun shell and rocket are built once
 * and shared by every weapon that needs them. Character assembles a physics root, a model with IK
 * and eleven body parts carrying DamageReceivers, and the shooter's scripts. PlaceholderClips, on
 * the model, watches the Animator's per-layer counters and, when a layer starts a new play,
 * schedules that state's events and sets a clip velocity for climbs and dodges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RootMotion.FinalIK;
using UnityEngine;
using static Build;

// The shooter's character and weapon prefabs, registered under their Resources paths.
// Layers: ground and walls 0, character roots 8 (own team) / 9 (other team), body parts 20 / 21, melee hitboxes and held weapons 22 / 23.
public static partial class Scenes
{
	/// <summary>"characters/&lt;prefabName&gt;" for every TpsCharacterInfo and "items/&lt;prefabName&gt;" for every ItemInfo, plus the layer matrix.</summary>
	static void TpsPrefabs()
	{
		// Roots ignore body parts, parts ignore each other, and roots ignore melee and held
		// weapons. Parts ignore only their own team's weapon layer (20 with 22, 21 with 23), so a
		// hitbox still meets the other team's body parts.
		foreach (var (a, b) in new[] { (8, 20), (8, 21), (9, 20), (9, 21), (20, 20), (20, 21), (21, 21), (8, 22), (8, 23), (9, 22), (9, 23), (20, 22), (21, 23) })
			Physics.IgnoreLayerCollision(a, b);
		// Each character prefab is registered as "characters/" plus its prefabName.
		foreach (var c in Resources.LoadAll<TpsCharacterInfo>("datas/tpsCharacterInfos"))
			Prefab("characters/" + c.prefabName, Character(c.prefabName));
		var spark = Asset(Go("spark"));
		// The explosion damages only body parts (layers 20 and 21) within a radius of 5.
		var explosion = Asset(Add<ExplosionDamage>("explosion", null, e => { e.layerMask = 1 << 20 | 1 << 21; e.explosionRadius = 5; }).gameObject);
		// The bullet's mask 1 covers only layer 0, the ground and walls. At speed 300 with a life
		// of 1, it travels about 300 units. The spark also serves as its water splash.
		var bullet = Asset(Add<Bullet>("bullet", null, b => { b.layerMask = 1; b.speed = 300; b.life = 1; b.p_spark = spark; b.p_waterSplash = spark; }).gameObject);
		// The shotgun shell holds the plain bullet as its p_bullet.
		var pellets = Asset(Add<BulletShotGun>("shell", null, s => s.p_bullet = bullet).gameObject);
		var rocket = Add<BulletGrenadeLauncher>("rocket", null, r => { r.p_explosion = explosion; r.destroyDelay = 0.5f; });
		// The rocket gets its Rigidbody before Asset is called on it.
		Add<Rigidbody>(rocket.gameObject);
		Asset(rocket.gameObject);
		foreach (var i in Resources.LoadAll<ItemInfo>("datas/items"))
			Prefab("items/" + i.prefabName, WeaponPrefab(i, i.category == ItemInfo.Type.ShotGun ? pellets : i.category == ItemInfo.Type.Launcher ? rocket.gameObject : bullet, spark, explosion));
	}

	static GameObject WeaponPrefab(ItemInfo item, GameObject shot, GameObject spark, GameObject explosion)
	{
		var go = Go(item.prefabName);
		Add<AudioSource>(go);
		var w = Add<Weapon>(go, x =>
		{
			x.typeEnum = item.category; x.usingHand = Weapon.UsingHand.Right;
			x.p_bullet = shot; x.p_fireSpark = spark;
			// Shot and reload clips are looked up by the prefab name plus a suffix.
			x.audio_shot = Clip(item.prefabName + "_shot"); x.audio_reload = Clip(item.prefabName + "_reload");
		});
		w.mesh = Add<Renderer>("mesh", go.transform).transform;
		w.fireRoot = Go("fireRoot", go.transform).transform;
		// The muzzle point sits 0.5 forward of the weapon root.
		w.fireRoot.localPosition = new Vector3(0, 0, 0.5f);
		w.camRoot = Go("camRoot", go.transform).transform;
		// Every type except Fist aims from the muzzle and gets a left-hand target.
		if (item.category != ItemInfo.Type.Fist)
		{
			w.aimTransform = w.fireRoot;
			w.leftHandTarget = Go("leftHandTarget", go.transform).transform;
		}
		if (item.category == ItemInfo.Type.Knife)
		{
			// The knife's trigger capsule lies along z (direction 2) and starts disabled.
			Add<CapsuleCollider>(go, c => { c.isTrigger = true; c.radius = 0.25f; c.height = 0.8f; c.direction = 2; c.enabled = false; });
			Add<MeleeWeapon>(go, m => { m.partName = "handR"; m.power = item.power; });
		}
		if (item.category == ItemInfo.Type.Grenade)
		{
			// A grenade gets a kinematic body, a small trigger sphere and a Grenade component set
			// to explode after 2 using the shared explosion.
			Add<Rigidbody>(go, r => r.isKinematic = true);
			Add<SphereCollider>(go, c => { c.isTrigger = true; c.radius = 0.05f; });
			Add<Grenade>(go, g => { g.p_explosion = explosion; g.explosionDelay = 2; });
			Hidden(Add<TrailRenderer>("trail", go.transform).gameObject);
		}
		return go;
	}

	/// <summary>A character: root (body capsule, PhotonView and the shooter's scripts), "model" (Animator, IK, the LOD renderers,
	/// the 11 body parts with DamageReceivers, feet and hands).</summary>
	static GameObject Character(string name, bool isEnemy = false)
	{
		var go = Go(name);
		go.tag = "Player";
		// The root uses layer 9 for the other team and 8 for the own team, matching the body-part
		// layers 21 and 20 below.
		go.layer = isEnemy ? 9 : 8;
		// The body is given a mass of 70.
		Add<Rigidbody>(go, r => r.mass = 70);
		// Thin, so shots reach the body parts around it.
		Add<CapsuleCollider>(go, c => { c.radius = 0.05f; c.height = 1.8f; c.center = new Vector3(0, 0.9f, 0); });
		Add<PhotonView>(go);
		Add<AudioSource>(go);

		var model = Go("model", go.transform);
		var anim = Add<Animator>(model);
		Add<AimIK>(model); Add<CCDIK>(model); Add<FullBodyBipedIK>(model);
		Add<PlaceholderClips>(model);
		Add<Renderer>("genSWAT_LOD0", model.transform);
		Add<Renderer>("genSWAT_LOD2", model.transform);
		// Adds a body part under the model at (x, y, 0) on layer 20 or 21. It has a kinematic
		// rigidbody of mass 7, a sphere collider of radius r and a DamageReceiver.
		DamageReceiver Part(string n, float x, float y, float r)
		{
			var p = Go(n, model.transform);
			p.transform.localPosition = new Vector3(x, y, 0);
			p.layer = isEnemy ? 21 : 20;
			Add<Rigidbody>(p, b => { b.isKinematic = true; b.mass = 7; });
			Add<SphereCollider>(p, c => c.radius = r);
			return Add<DamageReceiver>(p);
		}
		// The parts span the capsule's 1.8 height, from the pelvis at 1 up to the head at 1.72
		// with radius 0.12.
		var pelvis = Part("pelvis", 0, 1, 0.17f); var spine = Part("spine", 0, 1.35f, 0.18f); var head = Part("head", 0, 1.72f, 0.12f);
		var thighL = Part("thighL", -0.12f, 0.72f, 0.1f); var calfL = Part("calfL", -0.12f, 0.3f, 0.08f);
		var thighR = Part("thighR", 0.12f, 0.72f, 0.1f); var calfR = Part("calfR", 0.12f, 0.3f, 0.08f);
		var upperArmL = Part("upperArmL", -0.33f, 1.42f, 0.08f); var foreArmL = Part("foreArmL", -0.5f, 1.25f, 0.07f);
		var upperArmR = Part("upperArmR", 0.33f, 1.42f, 0.08f); var foreArmR = Part("foreArmR", 0.5f, 1.25f, 0.07f);
		var footL = Go("footL", calfL.transform).transform; footL.localPosition = new Vector3(0, -0.25f, 0);
		var footR = Go("footR", calfR.transform).transform; footR.localPosition = new Vector3(0, -0.25f, 0);
		// The equipment roots hang from the forearms and are handed to TpsWeaponManager as the
		// right and left holders.
		var handR = Go("equipmentRootR", foreArmR.transform).transform;
		var handL = Go("equipmentRootL", foreArmL.transform).transform;
		Add<TpsAniControl>(model);
		Add<TpsIkControl>(model, k => k.head = head.transform);

		Add<JCharacter>(go, c => c.isEnemy = isEnemy);
		Add<TpsCharacterCustomize>(go);
		Add<JCharacterHealth>(go, h =>
		{
			h.pelvis = pelvis; h.spine = spine; h.head = head; h.thighL = thighL; h.calfL = calfL; h.thighR = thighR; h.calfR = calfR;
			h.upperArmL = upperArmL; h.foreArmL = foreArmL; h.upperArmR = upperArmR; h.foreArmR = foreArmR;
			h.audio_medikit = Clip("medikit"); h.audio_hitVoices = new[] { Clip("hit_1"), Clip("hit_2") }; h.clip_jumpLanding = Clip("jump_landing");
		});
		// Ground, jump and ledge checks all use mask 1, which is layer 0 only.
		Add<JCharacterMovement>(go, m => m.layerMask_forGroundCheck = 1);
		Add<JCharacterJump>(go, j => { j.layerMask_forJump = 1; j.layerMask_forLedge = 1; });
		var dust = Go("ptc_slidingDust");
		Add<ParticleSystem>(dust);
		// The slide curve falls from 1 at the start to 0.3 at the end.
		Add<TpsInput>(go, i => { i.p_ptcSlidingDust = Asset(dust); i.audio_slide = Clip("slide"); i.curve_slide = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.3f)); });
		Add<TpsWeaponManager>(go, w => { w.equipmentRootR = handR; w.equipmentRootL = handL; w.audio_weaponChange = Clip("weapon_change"); });
		// The melee collider is a separate object, made an asset and given to JCharacterMelee as
		// its prefab.
		var melee = Go("meleeCollider");
		Add<CapsuleCollider>(melee, c => c.isTrigger = true);
		Add<MeleeWeapon>(melee);
		Add<JCharacterMelee>(go, m => { m.p_meleeWeaponCollider = Asset(melee); m.audio_attackVoices = new[] { Clip("attack_voice") }; });
		// The footstep curve rises from 0 to 1 halfway through and returns to 0.
		Add<JCharacterFootStep>(go, f => { f.footL = footL; f.footR = footR; f.audio_footSteps = new[] { Clip("footstep") }; f.curvePos = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)); });
		Add<CharacterNetControl>(go);
		Add<CharacterIndicator>(go, c => c.p_indicator = Indicator());
		Add<CullingChecker>(go);
		return go;
	}
}

/// <summary>Stands in for the character's animation clips: on each play of a state, the events its clip carries
/// (weapon draw, reload, melee swing) reach the model's scripts at the clip's times, and a climb or dodge moves the body for the clip's length.</summary>
public class PlaceholderClips : MonoBehaviour
{
	/// <summary>
	/// A draw clip unequips the weapon at 0.15 and equips the new one at 0.3.
	/// </summary>
	static readonly (float t, string fn, object arg)[] draw = { (0.15f, "OnWeaponUnEquiped", null), (0.3f, "OnWeaponEquiped", null) };
	/// <summary>
	/// A reload sends OnAniReload(1) as it starts and OnAniReload(0) at 1.2.
	/// </summary>
	static readonly (float t, string fn, object arg)[] reload = { (0, "OnAniReload", 1), (1.2f, "OnAniReload", 0) };
	/// <summary>
	/// A swing sends OnMeleeAttack with the attacking part at 0.1 and with an empty string at 0.4.
	/// </summary>
	static (float, string, object)[] Swing(string part) => new (float, string, object)[] { (0.1f, "OnMeleeAttack", part), (0.4f, "OnMeleeAttack", "") };
	/// <summary>
	/// Events are keyed by state name. The grenade throw start reuses only the equip event from
	/// draw.
	/// </summary>
	static readonly Dictionary<string, (float t, string fn, object arg)[]> clips = new Dictionary<string, (float, string, object)[]>
	{
		["legToRifle"] = draw, ["backToRifle"] = draw, ["legToPistol"] = draw, ["backToPistol"] = draw,
		["legToMelee"] = draw, ["backToMelee"] = draw, ["Rifle_Grenade_Throw_Start"] = new[] { draw[1] },
		["Pistol_Reload_2"] = reload, ["Rifle_Reload_2"] = reload,
		["Fists_Punch_L"] = Swing("handL"), ["Melee_Unarmed_Light_A3"] = Swing("footL"), ["RO_FlashKick"] = Swing("footR"),
		["Melee_skyKick"] = Swing("footR"), ["Right Hook [Head]"] = Swing("handR"),
	};

	/// <summary>
	/// Each entry gives a velocity and how long it lasts. For example, LedgeUp moves 2.5 up and 1
	/// forward per unit of time for 0.6.
	/// </summary>
	static readonly Dictionary<string, (Vector3 v, float t)> motion = new Dictionary<string, (Vector3, float)>
	{
		["LedgeUp"] = (new Vector3(0, 2.5f, 1), 0.6f), ["Melee_Unarmed_dodge_forwards"] = (new Vector3(0, 0, 6), 0.4f),
	};

	Animator anim;
	(Vector3 v, float end) move;
	/// <summary>
	/// The last counter value seen for each layer key.
	/// </summary>
	Dictionary<int, int> seen;
	/// <summary>
	/// Pending events with the absolute time they are due and the layer that scheduled them.
	/// </summary>
	List<(float at, int layer, string fn, object arg)> due;

	void Awake() { anim = GetComponent<Animator>(); seen = new Dictionary<int, int>(); due = new List<(float, int, string, object)>(); }

	void Update()
	{
		// While the Animator is disabled, pending events are dropped rather than delivered later.
		if (!anim.enabled) { due.Clear(); return; }
		foreach (var kv in anim.plays.ToList())
		{
			// An unchanged counter is skipped. A key never seen reads as 0, so a counter that is
			// still 0 never counts as a new play.
			if (seen.GetValueOrDefault(kv.Key) == kv.Value) continue;
			seen[kv.Key] = kv.Value;
			// A new play on a layer cancels that layer's pending events. A reload interrupted
			// before 1.2 therefore never sends its OnAniReload(0).
			due.RemoveAll(d => d.layer == kv.Key);
			// Only layer 0 drives motion. A state without a motion entry resets move to zero
			// velocity with an end time of 0.
			if (kv.Key == 0) move = motion.TryGetValue(anim.states[0], out var m) ? (m.v, Time.time + m.t) : default;
			if (clips.TryGetValue(anim.states[kv.Key], out var evs))
				foreach (var e in evs) due.Add((Time.time + e.t, kv.Key, e.fn, e.arg));
		}
		// While the motion lasts, the velocity is held. Afterwards it moves toward zero by
		// deltaTime*10 of the remaining gap each frame, about a sixth per frame at 60 frames per
		// second.
		anim.clipVelocity = Time.time < move.end ? move.v : Vector3.Lerp(anim.clipVelocity, Vector3.zero, Time.deltaTime * 10);   // eases out, as a blend would
		// A copy of the due events is iterated, so removing them from due inside the loop is
		// allowed.
		foreach (var d in due.Where(d => d.at <= Time.time).ToList())
		{
			due.Remove(d);
			// DontRequireReceiver means nothing fails when no script on the model handles the
			// message.
			SendMessage(d.fn, d.arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
