using System.Linq;
using UnityEngine;
using Xunit;

// The space fight in the single-play stage: the player rests near (0, 0, 71) facing the turret at (0, 0, 500), inside its 600 attack range.
public class FightTests : TestBase
{
	static GameObject At(string path) => Host.Find(path);
	static J.Destroyable Ship => Object.FindObjectOfType<Cynotia.SpaceShip>().GetComponent<J.Destroyable>();
	static J.Detector Detector => Object.FindObjectOfType<Cynotia.SpaceShip>().detector;
	static Transform[] Pooled(string prefab) => Get<Transform>("PoolManager").Cast<Transform>().Where(t => t.name == prefab + "(Clone)").ToArray();
	static string TextList => Get<UILabel>("lb_textList").text;

	/// <summary>The player owns the Raven (its selected weapon is the missile launcher) and starts the stage with it.</summary>
	static Cynotia.MissileLauncher FlyRaven()
	{
		Host.Start("cynotia_stage1");
		Cynotia.User.ins.s1.myShips[0] = Scenes.Ships()[1].s;
		Cynotia.User.ins.Save();
		Host.Start("cynotia_stage1");
		return Object.FindObjectOfType<Cynotia.SpaceShip>().GetComponentInChildren<Cynotia.MissileLauncher>();
	}

	[Fact]
	public void FireButtonStartsVulcanBurstsOfPooledBulletsThatHitByRayAndReturn()
	{
		Host.Start("cynotia_stage1");
		Run("wait 4", "click btn_fire", "wait 1");
		var vulcan = Object.FindObjectOfType<Cynotia.SpaceShip>().selectedWeapon.GetComponent<AudioSource>();
		Assert.Contains(Pooled("bullet_vulcan"), b => b.gameObject.activeSelf && b.position.z > 200);
		Assert.True(Get<J.Destroyable>("turret").hp < 10.5f);
		Run("wait 2");
		Assert.Null(Host.Find("turret"));
		int shots = vulcan.played.Count(c => c == "vulcan_fire");
		Assert.InRange(shots, 11, 20);                           // 10 a round, a pause, then the firing stops with no target left
		Assert.True(Pooled("bullet_vulcan").Length < shots);     // copies were reused
		Run("wait 3");
		Assert.All(Pooled("bullet_vulcan"), b => Assert.False(b.gameObject.activeSelf));
		Assert.NotEmpty(Pooled("spark"));

		Host.Start("cynotia_stage1");
		Run("wait 4", "axis Mouse X 0.1", "wait 0.9", "axis Mouse X 0", "wait 8", "click btn_fire", "wait 0.5");   // turned away to the right
		var ship = At("player").transform;
		Assert.InRange(ship.eulerAngles.y, 45, 90);
		Assert.All(Pooled("bullet_vulcan"), b => Assert.True(Vector3.Angle(ship.forward, b.position - ship.position) < 3));   // they go where it faces (the fire point's rest turn undoes the gun model's)
		Assert.Equal(10.5f, Get<J.Destroyable>("turret").hp, 3);
	}

	[Fact]
	public void AutoFireSendsHomingMissilesAtTheDetectedEnemyWithoutSpendingCapacity()
	{
		var launcher = FlyRaven();
		Run("wait 4", "click btn_fire", "wait 0.2");
		var missile = Pooled("missile").First().GetComponent<JMissile>();
		Assert.Equal("turret", missile.target.name);
		Assert.True(missile.trail_blue.enabled && !missile.trail_red.enabled);
		Run("wait 3");
		Assert.Null(Host.Find("turret"));
		Assert.Equal(6, launcher.shotCount);
	}

	[Fact]
	public void ManualFireShootsOnlyAtLockedOnEnemiesAndSpendsCapacity()
	{
		var launcher = FlyRaven();
		launcher.isAutoFire = false;
		Run("wait 1", "click btn_fire", "wait 1");
		Assert.Empty(Pooled("missile"));                  // nothing locked on yet
		Run("wait 2.5");
		Assert.Equal("turret", Detector.lockedOnObjs.Single().name);
		Run("click btn_fire", "wait 2");
		Assert.Equal(0, launcher.shotCount);              // six missiles: capacity spent
		Assert.Equal(6, Pooled("missile").Length);
		Assert.Equal(2, Detector.detectTime_forLockOn);   // the launcher's lock time now rules the detector
		Run("wait 3");
		Assert.Null(Host.Find("turret"));
		Run("click btn_fire", "wait 1");
		Assert.Equal(6, Pooled("missile").Length);
	}

	[Fact]
	public void EnemyInRangeIsListedMarkedAndLockedOnAfterTheLockTime()
	{
		Host.Start("cynotia_stage1");
		Run("wait 1");
		var turret = Get<J.Detectable>("turret");
		Assert.Equal(new[] { "turret" }, Detector.detectedObjs.Select(o => o.name));
		Assert.Equal("<Lv.2> Turret", Get<UILabel>("Panel_indicators/turret/lb_name").text);
		Assert.InRange(int.Parse(Get<UILabel>("Panel_indicators/turret/lb_dist").text), 420, 470);
		var tex = At("Panel_indicators/turret").GetComponentInChildren<UITexture>();
		Assert.Equal("ind_enemy", tex.mainTexture.name);
		Assert.False(turret.isLockedOn);
		Assert.Equal("<Lv.1> Eight legs", Get<UILabel>("Panel_indicators/eightLegs/lb_name").text);   // marked by the radar only
		Run("wait 2.5");
		Assert.True(turret.isLockedOn);
		Assert.Equal("ind_lockedOn", tex.mainTexture.name);
		Assert.Equal(turret, Detector.lockedOnObjs.Single());
		Assert.InRange(At("Panel_indicators/turret").transform.localPosition.x, -20, 20);   // straight ahead, on screen
		Run("axis Mouse X 1", "wait 1");
		Assert.Equal("ind_arrow", tex.mainTexture.name);    // turned away: an arrow at the edge
	}

	[Fact]
	public void DestroyedEnemyExplodesFromThePoolPaysItsKillerAndLeavesTheLists()
	{
		Host.Start("cynotia_stage1");
		int gold = Cynotia.User.ins.s.gold;
		Run("wait 4", "click btn_fire", "wait 3");
		Assert.Null(Host.Find("turret"));
		Assert.True(Pooled("explosion_medium").Single().gameObject.activeSelf);
		Assert.Equal(2, Get<ScoreManager>("ScoreManager").goldEarning);   // the prize is the unit's level
		Assert.Equal(gold + 2, Cynotia.User.ins.s.gold);
		Assert.EndsWith("[3399ff]<Lv.1> Guest[-] destroyed [ff4444]<Lv.2> Turret[-].", TextList);
		Assert.Empty(Detector.detectedObjs);
		Assert.Empty(Detector.lockedOnObjs);
		Assert.Null(Host.Find("Panel_indicators/turret"));
		Assert.Equal(2, Get<J.EventCaster_onDestroyed>("caster_enemies").targets.Count);
	}

	[Fact]
	public void HitsTakeTheShieldFirstThenTheHullAndTheShieldRechargesAfterItsDelay()
	{
		Host.Start("cynotia_stage1");
		Run("wait 4", "axis Horizontal 1", "wait 1");    // into the rock on the right: a bump costs 10
		Assert.Equal((10f, 50f), (Ship.shieldHp, Ship.hp));
		Assert.True(At("effect_shieldDamage").activeSelf);
		Run("axis Horizontal -1", "wait 0.5", "axis Horizontal 1", "wait 1", "axis Horizontal -1", "wait 0.5", "axis Horizontal 1", "wait 1", "axis Horizontal 0");
		Assert.Equal((0f, 40f), (Ship.shieldHp, Ship.hp));
		Assert.True(At("effect_bodyDamage").activeSelf);
		Run("wait 2");
		Assert.Equal(0f, Ship.shieldHp);                 // 5 s without a hit before it recharges
		Run("wait 7");
		Assert.Equal((20f, 40f), (Ship.shieldHp, Ship.hp));
	}

	[Fact]
	public void AiUnitsScaleHpAndPowerWithTheirLevelAndPayTheirLevel()
	{
		Host.Start("cynotia_stage1");
		Assert.Equal(10.5f, Get<J.Destroyable>("turret").hp, 3);         // lv 2: +5 %
		Assert.Equal(13.2f, Get<J.Destroyable>("raider").hp, 3);         // lv 3: +10 %
		Assert.Equal(2.4f, Get<Cynotia.Vulcan>("raider/vulcan").pow, 3); // lv 3: +20 %
		Assert.Equal(3, Get<Unit>("raider").prizeGold);
		Assert.Equal(50f, Ship.hp);                                       // the player's ship is no AI unit
	}

	[Fact]
	public void GoldIsCollectedOnceRedBeansRunTheirActionsAndOnlyOtherHitsCostHull()
	{
		Host.Start("cynotia_stage1");
		int gold = Cynotia.User.ins.s.gold;
		var wing = Build.Add<SphereCollider>("wing", At("player").transform, c => c.radius = 3);   // a ship of two colliders: both reach the gold in one step
		wing.gameObject.layer = 8;
		wing.transform.localPosition = Vector3.zero;
		Run("wait 4", "axis Horizontal -1", "wait 1", "axis Horizontal 0");
		Assert.Equal(gold + 1, Cynotia.User.ins.s.gold);
		Assert.Equal(1, Get<ScoreManager>("ScoreManager").goldEarning);
		Assert.EndsWith("Gold collected", TextList);
		Assert.Null(Host.Find("gold"));
		Assert.Equal((20f, 50f), (Ship.shieldHp, Ship.hp));

		Host.Start("cynotia_stage1");
		Run("wait 4", "set scrollBar_zoom 1", "wait 4");   // ahead into a red bean: its actions count for the mission
		Assert.Equal(1, Object.FindObjectOfType<J.EventManager>().objectives[0].count);
		Assert.Equal((20f, 50f), (Ship.shieldHp, Ship.hp));
	}

	[Fact]
	public void TurretsFireInTheirPatternsAndAiShipsPatrolFightAndDrift()
	{
		Host.Start("cynotia_stage1");
		var core = At("eightLegs/core").transform;
		var hunter = At("hunter").transform;
		var player = At("player").transform;
		Vector3 raider = At("raider").transform.position, legs = At("eightLegs").transform.position;
		float angle = Vector3.Angle(hunter.forward, player.position - hunter.position);
		Run("wait 5");
		var shots = Object.FindObjectsOfType<Bullet>().Where(b => b.name == "bullet_enemy(Clone)").ToList();
		Assert.InRange(shots.Count(b => Mathf.Abs(b.transform.position.x) < 50), 13, 17);   // 2 roots, 0.4 s a pair, 3 s each in flight
		var ring = shots.Where(b => b.transform.position.x > 420).ToList();                 // rings of 12 every second, sent to the right
		Assert.True(ring.Count >= 24 && ring.Count % 12 == 0, ring.Count + " ring shots");
		Assert.True(ring.Max(b => b.transform.position.y) - ring.Min(b => b.transform.position.y) > 50);   // spread in their 5-degree cone
		Assert.True(Vector3.Angle(hunter.forward, player.position - hunter.position) < angle - 90);   // turned to fight the player
		Assert.True(Vector3.Distance(raider, At("raider").transform.position) > 300);   // left its spot for the waypoints
		Assert.InRange(Get<Rigidbody>("raider").velocity.magnitude, 80, 110);
		Assert.NotEqual(legs, At("eightLegs").transform.position);
		Assert.NotEqual(0f, core.localEulerAngles.y);

		var ai = Get<JSpaceshipAi>("raider");
		float ToPlayer() => Vector3.Angle(ai.transform.forward, player.position - ai.transform.position);
		Run("wait 12");
		Assert.True(ToPlayer() > 120, ToPlayer() + " degrees");   // past the near waypoint, off to the far one
		ai.target = player;
		Run("wait 6");
		Assert.True(ToPlayer() < 15, ToPlayer() + " degrees");    // turned back to fight the player
		ai.target = null;
		Run("wait 3");
		Assert.True(ToPlayer() > 120, ToPlayer() + " degrees");   // back on its patrol
	}

	[Fact]
	public void DestroyingAnotherPlayersShipCountsAKillForItsKiller()
	{
		Host.Start("cynotia_stage1");
		Run("wait 4");
		var rival = PhotonNetwork.AddRemotePlayer("Rival");
		rival.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "shipData", FullInspector.SerializationHelpers.SerializeToContent<Cynotia.SpaceShip.S, FullInspector.FullSerializerSerializer>(Scenes.Ships()[0].s) }, { "team", "red" } });
		var ship = PhotonNetwork.InstantiateAs(rival, "spaceShips/Falcon", new Vector3(0, 0, 300), Quaternion.identity);
		Run("wait 0.5");
		PhotonNetwork.ReceiveRpc(rival, ship.GetComponent<PhotonView>(), "Rpc_destroyThis", PhotonNetwork.player);   // its owner reports our kill
		Assert.Equal(1, Get<ScoreManager>("ScoreManager").kills);
		Assert.Equal(1, PhotonNetwork.player.customProperties["kills"]);
		Assert.Equal(1, Get<ScoreManager>("ScoreManager").goldEarning);
	}
}
