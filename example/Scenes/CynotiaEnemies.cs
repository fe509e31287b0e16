using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Build;

// The stage's enemies and pickups, and what the ship prefabs fight with.
public static partial class Scenes
{
	// Enemies are layer 9 ("red"); the player's detector (layer 24) hunts 9, theirs (layer 25) hunt the player's layer 8.
	// The player stops near (0, 0, 71) facing +z: the turret waits ahead in its attack range (aiming only within 400), the ring
	// turret fires rings away to the right, the eight-legs and the raider keep to a line 20 degrees to the left (marked, beyond the
	// attack range), gold lies to the left and a rock to the right, and the hunter (target: the player) comes from more than a round away.
	static void StageEnemies(Transform root)
	{
		var turret = Enemy("turret", "Turret", new Vector3(0, 0, 500), 2, 10, 12, true);
		var head = Go("head", turret.transform);
		var jt = Add<JTurret>(turret, t =>
		{
			t.type = JTurret.Type.Normal;
			t.p_shot = Shot("bullet_enemy", 1 << 8 | 1 << 20);
			t.fireRoots = new[] { Go("fireRoot_L", head.transform).transform, Go("fireRoot_R", head.transform).transform };
		});
		jt.fireRoots[0].localPosition = new Vector3(-3, 0, 8);
		jt.fireRoots[1].localPosition = new Vector3(3, 0, 8);
		Aim(head, 400, null);
		var ring = Enemy("turret_ring", "Ring turret", new Vector3(400, 0, 800), 1, 10, 12, true);
		Add<JTurret>(ring, t => { t.type = JTurret.Type.Circle; t.p_shot = jt.p_shot; t.fireRoots = new[] { Go("fireRoot", ring.transform).transform }; });
		ring.transform.rotation = Quaternion.LookRotation(Vector3.right);

		// The line from the resting ship: the eight-legs drifts along it (its right axis; facing up, it keeps to the line), the raider
		// patrols it.
		var line = Quaternion.Euler(0, -20, 0);
		Vector3 On(float d) => new Vector3(0, 0, 71) + line * Vector3.forward * d;
		var legs = Enemy("eightLegs", "Eight legs", On(1100), 1, 8, 15, false);
		legs.transform.rotation = Quaternion.LookRotation(Vector3.up, line * Vector3.right);
		Add<Cynotia.AI_8legs>(legs, a => { a.core = Go("core", legs.transform).transform; a.shell = Go("shell", legs.transform).transform; });

		var path = Add<J.JPath>("path_raider", root, p => { p.isLoop = true; p.color_gizmos = Color.red; p.wps = new List<J.JWaypoint>(); });
		foreach (var v in new[] { On(500), On(1200) })
		{
			var wp = Add<J.JWaypoint>("wp" + path.wps.Count, path.transform);
			wp.transform.position = v;
			path.wps.Add(wp);
		}
		var raider = AiShip("raider", "Raider", On(1500), 3, path, null);
		raider.transform.rotation = Quaternion.LookRotation(line * Vector3.back);
		var hunter = AiShip("hunter", "Hunter", new Vector3(0, 600, 9000), 2, path, GameObject.Find("player")?.transform);

		var gold = Add<Collectable>("gold", root, c => c.itemNames = Lang("Gold", "골드"));
		gold.collectTrigger = Add<SphereCollider>(gold.gameObject, c => { c.isTrigger = true; c.radius = 6; });
		gold.transform.position = new Vector3(-25, 0, 71);
		Add<SphereCollider>("rock", root, c => c.radius = 30).transform.position = new Vector3(50, 0, 71);

		var caster = root.GetComponentInChildren<J.EventCaster_onDestroyed>();
		if (caster) caster.targets = new List<J.Detectable> { turret.GetComponent<J.Detectable>(), legs.GetComponent<J.Detectable>(), raider.GetComponent<J.Detectable>() };
	}

	/// <summary>A layer-9 unit: body collider, Rigidbody, Destroyable (with its Unit and Detectable), explosion from the pool.</summary>
	static GameObject Enemy(string name, string unitName, Vector3 pos, int lv, float hp, float radius, bool fixedInPlace)
	{
		var go = Go(name);
		go.layer = 9;
		go.transform.position = pos;
		Add<Rigidbody>(go, r => { r.useGravity = false; r.isKinematic = fixedInPlace; });
		Add<SphereCollider>(go, c => c.radius = radius);
		Add<AudioSource>(go);
		Add<J.Destroyable>(go, d => { d.hp = hp; d.shieldHp = 0; d.p_explosionMedium = Explosion(); d.sound_onBodyHitted = Clip("hit_body"); });
		Add<Unit>(go, u => { u.lv = lv; u.unitName = unitName; u.isAi = true; });
		Marked(go.GetComponent<J.Detectable>());
		return go;
	}

	static GameObject AiShip(string name, string unitName, Vector3 pos, int lv, J.JPath path, Transform target)
	{
		var go = Enemy(name, unitName, pos, lv, 12, 8, false);
		Add<JSpaceshipAi>(go, a => { a.path = path; a.target = target; });
		var gun = Add<Cynotia.Vulcan>("vulcan", go.transform, v =>
		{
			v.s = new Equipment.S { name = "vulcan", lv = 1 };
			v.pow = 2; v.shotInterval = 0.2f; v.shotsPerRound = 5; v.delayBetweenRound = 1; v.spreadAngle = 2;
			v.p_bulletValcan = Shot("bullet_enemy", 1 << 8 | 1 << 20);
			v.root_fire = Go("root_fire", v.transform).transform;
			v.audio_onFire = Clip("vulcan_fire");
		});
		Add<AudioSource>(gun.gameObject);
		gun.detector = Aim(gun.gameObject, 400, gun);
		return go;
	}

	/// <summary>A layer-25 detector on the part that turns (AI_lookAt) to what it detects, starting and stopping the gun with it.</summary>
	static J.Detector Aim(GameObject part, float range, Cynotia.Weapon gun)
	{
		part.layer = 25;
		var d = Detector(part, range, false);
		var look = Add<Cynotia.AI_lookAt>(part, l => l.detector = d);
		d.actions_enemyDetected.AddListener(look.StartLookAt);
		d.acitons_enemyNotDetected.AddListener(look.StopLookAt);
		if (gun) { d.actions_enemyDetected.AddListener(gun.StartFire); d.acitons_enemyNotDetected.AddListener(gun.StopFire); }
		return d;
	}

	static J.Detector Detector(GameObject go, float radius, bool mark)
	{
		Add<SphereCollider>(go, c => { c.isTrigger = true; c.radius = radius; });
		return Add<J.Detector>(go, d =>
		{
			d.isForMarkDetected = mark; d.isForAttack = !mark;
			d.detectedObjs = new List<GameObject>();
			d.actions_enemyDetected = new UnityEvent(); d.acitons_enemyNotDetected = new UnityEvent();
		});
	}

	/// <summary>What a Detectable shows when detected: the indicator prefab, its textures and the lock-on pop.</summary>
	static void Marked(J.Detectable d)
	{
		d.eventCasters = new List<J.EventCaster_onDestroyed>();
		d.p_indicator = Indicator();
		d.tex_enemy = Tex("ind_enemy"); d.tex_neutral = Tex("ind_neutral"); d.tex_lockedOn = Tex("ind_lockedOn"); d.tex_arrow = Tex("ind_arrow");
		d.curve_forLockedOnIndicatorAni = new AnimationCurve(new Keyframe(0, 2.5f), new Keyframe(1, 1));
	}

	/// <summary>Ship prefab parts for a fight (called by Ship): hull sounds and explosion, shield glow, the attack detector (ship.detector)
	/// and the marking detector on the radar, vulcan bullets (from a fire point turned against the gun model's turn), a missile launcher
	/// (auto fire; the selected weapon of the second ship, the vulcan is the first's). Returns the launcher for the ship's equips.</summary>
	static Cynotia.MissileLauncher FightParts(Cynotia.SpaceShip ship, Cynotia.Vulcan vulcan, bool missilesSelected)
	{
		var go = ship.gameObject;
		Add<AudioSource>(go);
		Add<J.Destroyable>(go, d => { d.p_explosionMedium = Explosion(); d.sound_onShieldHitted = Clip("hit_shield"); d.sound_onBodyHitted = Clip("hit_body"); });
		Marked(go.GetComponent<J.Detectable>());
		Add<Renderer>(ship.shield.gameObject, r => r.material = new Material("shield"));
		var att = Detector(ship.detector.gameObject, 600, false);
		var mark = Detector(ship.radar.gameObject, 1600, true);
		att.collider.enabled = mark.collider.enabled = false;   // SpaceShip.Init turns them on for the own ship

		vulcan.detector = att;
		vulcan.shotsPerRound = 10; vulcan.delayBetweenRound = 0.5f;
		vulcan.p_bulletValcan = Shot("bullet_vulcan", 0);
		vulcan.root_fire = Go("root_fire", vulcan.transform).transform;
		vulcan.transform.localRotation = Quaternion.Euler(-90, 0, 0);        // the gun model keeps its z-up import turn,
		vulcan.root_fire.localRotation = Quaternion.Euler(90, 0, 0);         // its muzzle turns back to the ship's forward

		var ml = Add<Cynotia.MissileLauncher>("missileLauncher", go.transform, m =>
		{
			m.s = new Equipment.S { name = "missileLauncher", lv = 1 };
			m.category = "missileLauncher"; m.upgradeCostInit = 100; m.upgradeCostMultiple = 20;
			m.detector = att; m.p_missile = Missile(); m.fireRoot = Go("fireRoot", m.transform).transform;
			m.pow = 5; m.shotCount = 6; m.shotInterval = 0.2f; m.detectTime_forLockOn = 2;
			m.audio_onFire = Clip("missile_fire");
		});
		Add<AudioSource>(ml.gameObject);
		ship.weapons.Add(ml);
		ship.selectedWeapon = missilesSelected ? ml : vulcan;
		return ml;
	}

	// ---- pooled prefabs ----

	static GameObject spark, explosion, indicator, missile;
	static readonly Dictionary<string, GameObject> shots = new Dictionary<string, GameObject>();

	static GameObject Spark() => spark ? spark : spark = Asset(Go("spark", null, typeof(ParticleSystem)));

	static GameObject Explosion()
	{
		if (explosion) return explosion;
		var go = Go("explosion_medium", null, typeof(ParticleSystem), typeof(AudioSource));
		Add<Rigidbody>(go, r => r.useGravity = false);
		return explosion = Asset(go);
	}

	/// <summary>A pooled Bullet; mask is the prefab's own layer mask (enemy shots pass no PhotonView, so it stays as set here).</summary>
	static GameObject Shot(string name, int mask)
	{
		if (shots.TryGetValue(name, out var s) && s) return s;
		var go = Go(name, null, typeof(TrailRenderer));
		Go("mesh", go.transform, typeof(JBullet_vulcan));   // the spinner turns the mesh, not the flight's aim
		Add<Bullet>(go, b => { b.layerMask = mask; b.p_spark = Spark(); b.p_waterSplash = Spark(); });
		return shots[name] = Asset(go);
	}

	static GameObject Missile()
	{
		if (missile) return missile;
		var go = Go("missile", null, typeof(AudioSource));
		Add<JMissile>(go, m =>
		{
			m.speed = 300; m.followDamp = 0.2f; m.p_hitEffect = Explosion(); m.audio_onFire = Clip("missile_fly");
			m.trail_blue = Add<TrailRenderer>("trail_blue", go.transform); m.trail_red = Add<TrailRenderer>("trail_red", go.transform);
			m.flare_blue = Add<LensFlare>("flare_blue", go.transform); m.flare_red = Add<LensFlare>("flare_red", go.transform);
		});
		return missile = Asset(go);
	}

	/// <summary>J.Detectable.p_indicator: a UITexture marker, lb_dist, lb_name and the slide_hp bar.</summary>
	static GameObject Indicator()
	{
		if (indicator) return indicator;
		var go = Go("indicator", null, typeof(UIWidget));
		Add<UITexture>("tex", go.transform);
		Label("lb_dist", go.transform, "");
		Label("lb_name", go.transform, "");
		var hp = Add<UISlider>("slide_hp", go.transform);
		Add<UISprite>("fg", hp.transform);
		return indicator = Asset(go);
	}
}
