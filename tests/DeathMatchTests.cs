/*
 * Drives the death-match scenes "dust" and "dust_single" with Host commands (click, press,
 * release, wait, axis, set, submit, step) and checks the results on scene objects, TpsUser, the
 * HUD labels and the Photon player and room properties. Equipped writes the saved inventory first,
 * Load clears a static subscription and starts the scene, and Start then clicks a team button so
 * the local character spawns. Other adds a remote player with custom properties and places its
 * character relative to the local one. RPCs from remote players are injected with
 * PhotonNetwork.ReceiveRpc. Me looks the local character up again each time, because a respawn
 * replaces it.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>The "dust" death match: spawn, weapons, health and death, chat; other players come through the Photon stand-in.</summary>
public class DeathMatchTests : TestBase
{
	/// <summary>
	/// Red by default, which the respawn check in AtZeroHp relies on (its point is at x = -10).
	/// Equipped has to run before Load so the inventory is already in PlayerPrefs when the scene
	/// starts. The final wait gives the spawn a second to finish before any test calls Me.
	/// </summary>
	static void Start(string team = "btn_red")
	{
		Equipped();
		Load("dust");
		Host.Exec("click " + team);
		Host.Exec("wait 1");
	}

	// The item bar's static event outlives PlayerLoop.Reset (a scene unload would have unsubscribed).
	static void Load(string scene)
	{
		// The private static field is looked up by name, so renaming it in ItemSelector makes
		// GetField return null and this line throw before any test body runs.
		typeof(ItemSelector).GetField("onItemSelected", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Host.Start(scene);
	}

	// A player's saved data as the locker leaves it (TpsUser.Save_slotOpens, Save_itemsInInven) after opening every slot
	// and buying the first item of each kind.
	static void Equipped()
	{
		// Groups every ItemInfo under Resources "datas/items" by category and keeps the first name
		// of each group, in the order LoadAll returns them. That gives one item per category. The
		// four arrays written below are parallel and indexed like names.
		var names = Resources.LoadAll<ItemInfo>("datas/items").GroupBy(i => i.category).Select(g => g.First().itemName).ToArray();
		PlayerPrefs.SetFloat("exp", 0);
		// One open slot per category found, so the array length matches names rather than being
		// fixed.
		PlayerPrefsX.SetBoolArray("isSlotOpens", names.Select(_ => true).ToArray());
		PlayerPrefsX.SetStringArray("invenItems_names", names);
		PlayerPrefsX.SetBoolArray("invenItems_isEquiped", names.Select(_ => true).ToArray());
		PlayerPrefsX.SetIntArray("invenItems_quantity", names.Select(_ => 1).ToArray());
	}

	/// <summary>
	/// Single throws unless exactly one enabled local JCharacter exists. That makes a call before
	/// the team click fail loudly, and so does a moment when two such characters overlap.
	/// </summary>
	static JCharacter Me() => Object.FindObjectsOfType<JCharacter>().Single(c => c.isLocal && c.enabled);

	// A remote player of `team` whose character stands `ahead` metres in front of mine, facing me (or away), holding `item`.
	static JCharacterHealth Other(string team, float ahead, float hp = 100, bool away = false, ItemInfo.Type item = ItemInfo.Type.Fist)
	{
		// "hp" is stored as a float because other code reads the property back with a float cast,
		// as the spawn test does for the local player. "lv" 4 feeds the kill reward checked in the
		// headshot test.
		var p = PhotonNetwork.AddRemotePlayer("Enemy");
		p.SetCustomProperties(new Hashtable { { "team", team }, { "hp", hp }, { "lv", 4 }, { "characterName", "Recruit" }, { "selectedItemCategory", (int)item }, { "kills", 0 }, { "deaths", 0 } });
		var me = Me().transform;
		var go = PhotonNetwork.InstantiateAs(p, "characters/char_recruit", me.position + me.forward * ahead, Quaternion.LookRotation(away ? me.forward : -me.forward));
		return go.GetComponent<JCharacterHealth>();
	}

	[Fact]
	public void PlayInTheLockerMakesTheRoomAsTheLobbyDoesAndBringsJustTheLockersItems()
	{
		Load("2_lobby");
		TpsUser.ins.gold = 100;
		// Gold is set before the click sequence, and this test calls Load without Equipped, so
		// only what the locker sequence leaves in the inventory counts.
		Run("wait 1", "click btn_locker", "wait 2", "click listItemEquipedItem(Clone)#2/btn", "click listItemItem(Clone)#1/btn", "click btn_next", "wait 2", "click btn_red", "wait 1");
		Assert.Equal(("dust", "dust"), (Application.loadedLevelName, (string)PhotonNetwork.room.customProperties["sceneName"]));
		Assert.NotNull(PhotonNetwork.room.customProperties["content"]);   // GameRoomManager.CreateRoom's stage
		// Only two slots appear because nothing else was saved for this run: Fist and the M9
		// bought in the locker.
		Assert.Equal(new[] { "slot_Fist", "slot_Pistol" }, Host.Find("root_slots").transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(new[] { "Fist", "M9" }, TpsUser.ins.itemsInInven.Select(i => i.itemName));
		Run("click btn_rivalJoins", "click btn_rivalSpawns", "wait 0.5");
		// Picks the one weapon manager that is not the local character's, which is the rival's
		// copy.
		var rival = Object.FindObjectsOfType<TpsWeaponManager>().Single(w => w != Me().weaponManager);
		Assert.Equal("rifle_ak47(Clone)", rival.weapon.name);             // its rifle, though this player owns none
	}

	[Fact]
	public void SpawnPutsTheCharacterAtItsTeamPointAndTheCameraFollows()
	{
		Start("btn_blue");
		var me = Me();
		// The blue team point sits at x = 10, within one unit.
		Assert.Equal(10, me.transform.position.x, 1);
		// Layer 8 is asserted for the local character, 9 for a character on the other team and 21
		// for that character's head. The later tests depend on these layers too.
		Assert.Equal(8, me.gameObject.layer);
		Assert.Equal(100, me.GetComponent<JCharacterHealth>().hp);
		Assert.False(Host.Find("panel_teamSelect").activeInHierarchy);
		var props = PhotonNetwork.player.customProperties;
		Assert.Equal(("blue", "Recruit", 0, 0, 100f), ((string)props["team"], (string)props["characterName"], (int)props["kills"], (int)props["deaths"], (float)props["hp"]));
		Assert.Equal("Fist", Text("lb_weaponName"));
		Assert.True(Vector3.Distance(Object.FindObjectOfType<TpsCamRoot>().transform.position, me.transform.position) < 3);
		var enemy = Other("red", 5);
		// The copy's layers are only checked after a short wait, not right after InstantiateAs.
		Run("wait 0.2");
		Assert.Equal(9, enemy.gameObject.layer);
		Assert.Equal(21, enemy.head.gameObject.layer);
	}

	[Fact]
	public void WeaponsSwitchFireReloadAndReachRemoteCopies()
	{
		Start();
		Host.Exec("click slot_MachineGun");
		Host.Exec("wait 1");
		var gun = Me().weaponManager.weapon;
		// The ammo label reads magazine / reserve, the format TpsHudManager uses for guns.
		Assert.Equal(("mg_mp5(Clone)", "MP5", "30 / 150"), (gun.name, Text("lb_weaponName"), Text("lb_ammo")));
		Run("press btn_fire", "wait 0.3", "release btn_fire", "wait 0.2");
		int left = gun.bulletsInMagazine;
		// Holding fire for 0.3 s allows a range of shots (3 to 8 spent from 30), so an exact count
		// is not asserted.
		Assert.InRange(left, 22, 27);
		Run("click btn_reload", "wait 1.5");
		// The reload moves the spent rounds back from the reserve. For example, with 25 left, 5
		// are spent and the label reads "30 / 145".
		Assert.Equal("30 / " + (150 - (30 - left)), Text("lb_ammo"));

		var other = Other("blue", 8, item: ItemInfo.Type.Rifle);
		Run("wait 0.5");
		var copy = other.GetComponent<TpsWeaponManager>().weapon;
		Assert.Equal("rifle_ak47(Clone)", copy.name);
		// The fire and reload RPCs are delivered as if the remote owner had sent them. The check
		// is what the copy's AudioSource recorded, in order.
		PhotonNetwork.ReceiveRpc(other.photonView.owner, other.photonView, "Rpc_fire", copy.fireRoot.position, copy.fireRoot.rotation);
		PhotonNetwork.ReceiveRpc(other.photonView.owner, other.photonView, "Rpc_reload");
		Assert.Equal(new[] { "rifle_ak47_shot", "rifle_ak47_reload" }, copy.audio.played.ToArray());
		// A remote shot fired straight from the copy's fire root leaves the local hp untouched.
		Assert.Equal(100, Me().GetComponent<JCharacterHealth>().hp);
		// A hurt player puts its grenade away for its medkit: its own client heals it, not this player's medkits.
		var hurt = Other("blue", 8, hp: 50);
		Run("wait 0.5");
		PhotonNetwork.ReceiveRpc(hurt.photonView.owner, hurt.photonView, "Rpc_weaponChange", "grenade_frag");
		Run("wait 1");
		PhotonNetwork.ReceiveRpc(hurt.photonView.owner, hurt.photonView, "Rpc_changeGrenadeToOther", (int)ItemInfo.Type.Etc);
		Run("wait 0.5");
		// The local medkit count stays at 3 and the remote player keeps 50 hp, so the heal is not
		// applied on this client.
		Assert.Equal((3, 50f), (TpsUser.ins.equipedItems[(int)ItemInfo.Type.Etc].bulletQuantity, hurt.hp));
		// Players holding a grenade when their copies are made: one puts it away, the other throws it.
		var away = Other("blue", 8, item: ItemInfo.Type.Grenade).photonView;
		var thrower = Other("blue", 6, item: ItemInfo.Type.Grenade).GetComponent<TpsWeaponManager>();
		Run("wait 0.5");
		// The error count is taken before the grenade RPCs, so the assert at the end shows that
		// none of them logged an error.
		int errors = PlayerLoop.Errors.Count;
		var grenade = thrower.weapon;
		PhotonNetwork.ReceiveRpc(away.owner, away, "Rpc_changeGrenadeToOther", (int)ItemInfo.Type.Rifle);
		PhotonNetwork.ReceiveRpc(thrower.photonView.owner, thrower.photonView, "Rpc_throwGrenade", grenade.transform.position, grenade.transform.rotation, Vector3.forward);
		Run("wait 0.2");
		PhotonNetwork.ReceiveRpc(away.owner, away, "Rpc_weaponChange", "rifle_ak47");
		Run("wait 0.5");
		// Layer 13 is asserted for the thrown grenade, and the player who put its grenade away now
		// holds the rifle.
		Assert.Equal((errors, 13, "rifle_ak47(Clone)"), (PlayerLoop.Errors.Count, grenade.gameObject.layer, away.GetComponent<TpsWeaponManager>().weapon.name));
	}

	[Fact]
	public void BodyShotsHurtHeadshotsDoubleAndAKillIsScoredAndAnnounced()
	{
		Start();
		// The rival is driven by buttons in the scene. The first shot lands during its protected
		// time after spawning.
		Run("click btn_rivalJoins", "click btn_rivalSpawns", "click btn_rivalMoves", "click slot_Rifle", "wait 1", "press btn_fire", "release btn_fire", "wait 0.5");
		var enemy = Object.FindObjectsOfType<JCharacterHealth>().Single(h => h != Me().GetComponent<JCharacterHealth>());
		Assert.Equal((9, 100f), (enemy.gameObject.layer, enemy.hp));   // on the other team; five untouchable seconds after its spawn
		Run("wait 4", "press btn_fire", "release btn_fire", "wait 0.5");
		Assert.Equal(100 - 25 * 0.8f, enemy.hp);                     // spine
		// A small upward tilt of "Mouse Y" moves the aim from spine height to the head.
		Run("axis Mouse Y 0.0476", "axis Mouse Y 0", "wait 1", "press btn_fire", "release btn_fire", "wait 0.5");
		Assert.Equal(30, enemy.hp);                                  // head: 25 x 2
		Run("press btn_fire", "release btn_fire", "wait 0.5");
		Assert.Equal(0, enemy.hp);
		Assert.False(enemy.pelvis.rigidbody.isKinematic);
		Assert.False(enemy.enabled);
		// The reward works out to 3 gold per rival level: 3 × 4 = 12.
		Assert.Equal((1, 1, 12), (TpsUser.ins.kills, (int)PhotonNetwork.player.customProperties["kills"], TpsUser.ins.gold));   // 3 gold a level of the rival's 4
		Assert.Equal(1, (int)PhotonNetwork.room.customProperties["scoreRed"]);
		Assert.EndsWith(" kills Rival", Text("chat_textList"));
		Assert.Contains("Head Shot!", string.Join("\n", Host.Show()));
		Run("click btn_rivalLeaves");
		Assert.False(enemy);
		Assert.Equal((int)ItemInfo.Type.Rifle, (int)PhotonNetwork.player.customProperties["selectedItemCategory"]);   // its copy gone, my rifle still held
		Run("click slot_Fist", "wait 1");
		Assert.Equal("Fist", Text("lb_weaponName"));
		// The first tap draws the rifle and the second, after the draw, is the one under test.
		Run("click slot_Rifle", "wait 0.5", "click slot_Rifle", "wait 2", "press btn_fire", "release btn_fire", "wait 0.5");
		Assert.Equal("29 / 90", Text("lb_ammo"));                    // a second tap on the slot drawn leaves it aiming and firing
	}

	[Fact]
	public void AtZeroHpThePlayerFallsCountsADeathAndRespawns()
	{
		Start();
		var me = Me();
		Run("click btn_rivalJoins", "click btn_rivalSpawns", "click btn_rivalFires");
		// One rival shot costs 20 hp, 100 to 80. The blood sprite's alpha shows TpsHudManager's 1
		// s fade has started but not finished.
		Assert.Equal(80, me.GetComponent<JCharacterHealth>().hp);
		Assert.InRange(Host.Find("sprite_blood").GetComponent<UIWidget>().alpha, 0.5f, 1);   // fading since the hit
		// Four more 20 hp shots take 80 down to 0. The head rigidbody turning non-kinematic shows
		// the body has gone limp.
		Run("click btn_rivalFires", "click btn_rivalFires", "click btn_rivalFires", "click btn_rivalFires");
		Assert.False(me.GetComponent<JCharacterHealth>().head.rigidbody.isKinematic);
		Assert.Equal((1, 1), (TpsUser.ins.deaths, (int)PhotonNetwork.player.customProperties["deaths"]));
		// After 3.5 s the old character is destroyed and a new one stands at the red point with
		// full hp.
		Run("wait 3.5");
		Assert.False(me);
		Assert.Equal(-10, Me().transform.position.x, 1);
		Assert.Equal(100, Me().GetComponent<JCharacterHealth>().hp);
	}

	[Fact]
	public void MeleeFromBehindIsStrongerAndTheMedkitHealsToFull()
	{
		Start();
		var me = Me().GetComponent<JCharacterHealth>();
		var other = Other("blue", 3).photonView;
		// Waiting 5 s outlasts the protected time after the other player spawns.
		Run("wait 5");
		// Attacked from the front (direction -forward), 10 damage is applied as is: 100 to 90.
		// From behind (+forward), 10 × 1.5 = 15 takes 90 to 75.
		PhotonNetwork.ReceiveRpc(other.owner, me.photonView, "Rpc_applyMeleeAttack", other.owner, 10f, "spine", -Me().transform.forward);
		Assert.Equal(90, me.hp);
		PhotonNetwork.ReceiveRpc(other.owner, me.photonView, "Rpc_applyMeleeAttack", other.owner, 10f, "spine", Me().transform.forward);
		Assert.Equal(75, me.hp);
		Run("click slot_Etc");
		// The medkit restores 75 to 100 and uses one unit. A second use at full hp is refused with
		// a message.
		Assert.Equal((100f, 2), (me.hp, TpsUser.ins.equipedItems[(int)ItemInfo.Type.Etc].bulletQuantity));
		Run("click slot_Etc");
		Assert.Contains("Hp is full.", string.Join("\n", Host.Show()));
	}

	[Fact]
	public void KnifeAndGrenadeHurtTheOtherTeam()
	{
		Start();
		// Standing 0.3 m away with its back turned, the enemy is in knife reach and open to the
		// from-behind bonus.
		var enemy = Other("blue", 0.3f, away: true);
		Run("wait 5", "click slot_Knife", "wait 1", "press btn_fire", "wait 0.5", "release btn_fire", "wait 0.5");
		Assert.Equal(100 - 35 * 1.5f, enemy.hp);                     // from behind
		var far = Other("blue", 5);
		var mate = Other("red", 4);
		// The wait clears both new players' protected time before the grenade is thrown.
		Run("wait 5", "click slot_Grenade", "wait 1", "press btn_fire", "release btn_fire", "wait 3");
		// The far enemy is hurt but may survive. The red teammate 4 m away takes no damage.
		Assert.InRange(far.hp, 0, 99);
		Assert.Single(far.audio.played, c => c.StartsWith("hit_"));   // one hit for the whole body, not one a body part in reach
		Assert.Equal(100, mate.hp);
		Assert.Equal(2, TpsUser.ins.equipedItems[(int)ItemInfo.Type.Grenade].bulletQuantity);   // three, one thrown
		Assert.Equal((int)ItemInfo.Type.Knife, (int)PhotonNetwork.player.customProperties["selectedItemCategory"]);   // the knife in hand again
		Run("click slot_Grenade", "wait 1", "click slot_Grenade", "wait 1");
		Assert.Equal("Frag Grenade", Text("lb_weaponName"));          // a second tap keeps it in hand
		// Two more throws use up the remaining two grenades.
		for (int i = 0; i < 2; i++) Run("click slot_Grenade", "wait 1", "press btn_fire", "release btn_fire", "wait 1");
		Run("click slot_Grenade", "wait 1");
		Assert.Equal((0, "Combat Knife"), (TpsUser.ins.equipedItems[(int)ItemInfo.Type.Grenade].bulletQuantity, Text("lb_weaponName")));   // none left, none taken
	}

	[Fact]
	public void ChatReachesTheRoomWithTheSenderAndFades()
	{
		Start();
		Run("click btn_rivalJoins", "set input_chat hello", "submit input_chat");
		var sent = PhotonNetwork.sentRpcs.Last(r => r.method == "SendChatMessage");
		// The chat RPC carries the text with a leading space and the sender's team.
		Assert.Equal(new object[] { " hello", "red" }, sent.args);
		Run("click btn_rivalChats");
		// Each line is the green tag, the sender's name, the colour-close tag, then the message.
		Assert.Equal(new[] { "[99ff00]  " + PhotonNetwork.player.name + ": [-]: hello", "[99ff00]  Rival: [-]: gg" }, Host.Find("chat_textList").GetComponent<UITextList>().paragraphs.ToArray());
		Assert.Equal(1, Host.Find("chat_textArea").GetComponent<UILabel>().alpha);
		// After 6.5 s the chat area has faded fully to alpha 0.
		Run("wait 6.5");
		Assert.Equal(0, Host.Find("chat_textArea").GetComponent<UILabel>().alpha);
	}

	[Fact]
	public void TheStickWalksAndTurnsSprintSpendsStaminaTheCrouchButtonCyclesAndJumpLifts()
	{
		Start();
		var me = Me().transform;
		var health = me.GetComponent<JCharacterHealth>();
		var body = me.GetComponent<CapsuleCollider>();
		Run("axis Vertical 1", "wait 1", "axis Vertical 0", "wait 0.5");
		// Starting from the red point at x = -10, one second at full "Vertical" moves the
		// character 2 to 5 units along +x.
		Assert.InRange(me.position.x, -8, -5);
		Run("axis Horizontal 1", "wait 1", "axis Horizontal 0");
		Assert.Equal(180, me.eulerAngles.y, 5f);                     // turned to the camera's right
		Run("press btn_sprint", "axis Vertical 1", "wait 1.5", "release btn_sprint", "axis Vertical 0");
		// A 1.5 s sprint leaves stamina between 50 and 70.
		Assert.InRange(health.stamina, 50, 70);
		// Select is lazy: the three clicks only happen when ToArray runs in the next assert, one
		// click per height read.
		var heights = new[] { 1, 2, 3 }.Select(_ => { Run("click btn_crouchBg"); return body.height; });
		// The capsule height follows Joystic's crouch cycle: crouch (0.5) gives 1.2, prone (0)
		// gives 0.5, and stand (1) gives 1.8.
		Assert.Equal(new[] { 1.2f, 0.5f, 1.8f }, heights.ToArray());
		// From standing, two clicks reach prone again.
		Run("click btn_crouchBg", "click btn_crouchBg", "wait 1");
		Assert.Equal(0, me.position.y, 1);                           // prone, the capsule's bottom stays at the feet
		// This click returns the character to standing before the jump.
		Run("click btn_crouchBg");
		Run("wait 1", "press btn_jump", "release btn_jump", "wait 0.3");
		Assert.True(me.position.y > 0.5f);
		Run("wait 2");
		Assert.Equal(0, me.position.y, 1);
	}

	[Fact]
	public void APowerJumpCostsStaminaAndAFarFallHurts()
	{
		Start();
		var health = Me().GetComponent<JCharacterHealth>();
		// Both taps fall inside the 0.1 s step, so they count as one double tap, the power jump.
		Run("step 0.05", "press btn_jump", "release btn_jump", "press btn_jump", "release btn_jump", "step 0.1", "wait 0.5");   // a double tap quicker than 0.1 s a command
		Assert.InRange(health.stamina, 60, 62);                      // 80 - 20, refilling 1 per 0.3 s
		// The run covers two jumps: up onto the ledge, then up onto the roof.
		Run("wait 2", "axis Mouse X 4.2857", "axis Mouse X 0", "axis Vertical 1", "wait 3",                  // to the ledge's wall
			"press btn_jump", "release btn_jump", "wait 0.2", "axis Vertical 0", "wait 0.5", "axis Vertical 1", "wait 1.5",   // onto it, to the roof's wall
			"press btn_jump", "release btn_jump", "wait 0.2", "axis Vertical 0", "wait 0.5", "axis Vertical 1", "wait 3.5", "axis Vertical 0", "wait 1");
		Assert.InRange(health.hp, 1, 80);                            // onto the roof and off its back: a 7.6 m fall
	}

	[Fact]
	public void TheDodgeButtonLungesOnADoubleTapAndSlidesWhenHeldOnTheRun()
	{
		Start();
		var me = Me().transform;
		float x = me.position.x;
		Run("press btn_dodge", "release btn_dodge", "press btn_dodge", "release btn_dodge", "wait 1");
		// A double tap lunges 2 to 4 units along x from where the character stood.
		Assert.InRange(me.position.x - x, 2, 4);
		Run("axis Vertical 1", "wait 1", "press btn_dodge", "wait 0.4");
		Assert.InRange(me.rigidbody.velocity.magnitude, 7, 12);      // the walk's 3.6 plus the slide's boost
		Assert.Contains("slide", me.audio.played);
		Run("release btn_dodge");
		// Releasing the button ends the slide, and the extra forward speed drops back to zero.
		Assert.Equal(0, me.GetComponent<JCharacterMovement>().additionalSpeedForward);
	}

	[Fact]
	public void AWallJumpCatchesTheLedgeAndPushingUpClimbsOntoIt()
	{
		Start();
		var me = Me();
		var jump = me.GetComponent<JCharacterJump>();
		Run("axis Mouse X 4.2857", "axis Mouse X 0", "axis Vertical 1", "wait 3");        // the camera turned right; run into the ledge's wall
		Run("press btn_jump", "release btn_jump", "wait 0.2", "axis Vertical 0", "wait 0.5");
		// While hanging from the ledge the rigidbody is kinematic, so gravity does not pull it
		// off.
		Assert.True(jump.isOnLedge && me.rigidbody.isKinematic);
		Assert.InRange(me.transform.position.y, 1.3f, 1.7f);                              // hands at the 3.4 m edge
		Run("axis Vertical 1", "wait 1.5", "axis Vertical 0");
		Assert.False(jump.isOnLedge);
		// Climbing ends on top of the 3.4 m ledge, on the ground and no longer hanging.
		Assert.Equal(3.4f, me.transform.position.y, 0.1f);
		Assert.True(me.GetComponent<JCharacterMovement>().onGround);
	}

	/// <summary>
	/// The single-player stage needs no team click. The saved inventory is still written before
	/// loading.
	/// </summary>
	static void Single()
	{
		Equipped();
		Load("dust_single");
	}

	[Fact]
	public void TheAiSoldierWandersChasesAPlayerItSeesAndStrikes()
	{
		Single();
		var ai = Object.FindObjectOfType<JAi>();
		var me = Me();
		Run("wait 4");
		// The soldier starts at (0, 0, -20). Any other position after 4 s means it has moved on
		// its own.
		Assert.NotEqual(new Vector3(0, 0, -20), ai.transform.position);   // wandered
		Assert.Null(ai.target);
		// Placing the player 6 m straight ahead puts it in the soldier's view without moving the
		// soldier.
		me.transform.position = ai.transform.position + ai.transform.forward * 6;   // I come into its view
		Run("wait 2.5");
		Assert.Equal(me.transform, ai.target);
		// The soldier closes to between 1 and 2.5 m before striking.
		Assert.InRange(Vector3.Distance(ai.transform.position, me.transform.position), 1, 2.5f);
		Assert.Contains("attack_voice", ai.audio.played);                      // the knife swing (its clip's event)
		me.transform.position = ai.transform.position - ai.transform.forward * 20;   // I get away while it strikes
		Run("wait 1");
		var at = ai.transform.position;
		Run("wait 5");
		Assert.Null(ai.target);
		Assert.True(Vector3.Distance(at, ai.transform.position) > 1);          // it wanders again
	}

	[Fact]
	public void InSinglePlayAPistolShotAndAGrenadeHurtTheAi()
	{
		Single();
		var soldier = Object.FindObjectOfType<JAi>();
		var ai = soldier.GetComponent<JCharacterHealth>();
		var me = Me().transform;
		Run("wait 5", "click slot_Pistol", "axis Mouse Y -0.0476", "axis Mouse Y 0", "wait 1");   // aimed a little low
		// Setting the position and target by hand puts the soldier at striking distance without
		// waiting for a chase.
		soldier.transform.position = me.position + me.forward * 2.5f;            // it has come at me: it stands and strikes
		soldier.target = me;
		Run("wait 1", "press btn_fire", "release btn_fire", "wait 0.3");
		Assert.Equal(100 - 30 * 0.8f, ai.hp);                                    // the Desert Eagle's 30 on its spine
		Run("click slot_Grenade", "axis Mouse Y -2", "axis Mouse Y 0", "wait 1", "press btn_fire", "release btn_fire", "wait 3");   // thrown at the ground ahead
		// The grenade hurts but need not kill: hp ends anywhere from 0 to 75.
		Assert.InRange(ai.hp, 0, 75);
	}

	[Fact]
	public void TheSingleStageAllowsOnlyItsItemsWithTheirStartingAmmo()
	{
		Single();
		Run("wait 1");
		Assert.Equal("Combat Knife", Text("lb_weaponName"));
		Assert.Null(Host.Find("slot_Rifle"));
		Assert.True(TpsUser.ins.equipedItems[(int)ItemInfo.Type.Rifle].isDisabled);
		Run("click slot_Pistol", "wait 1");
		Assert.Equal("7 / 17", Text("lb_ammo"));                    // 24 to start, one magazine in the gun
		for (int i = 0; i < 3; i++) Run("click slot_Knife", "wait 1", "click slot_Pistol", "wait 1");
		// Each knife-pistol round trip moves rounds from the reserve into the magazine until the
		// reserve is empty.
		Assert.Equal("3 / 0", Text("lb_ammo"));                     // each draw loads from the reserve, the last only the 3 left
		Run("click slot_Grenade", "wait 1");
		Assert.Equal("2", Text("lb_ammo"));

		PlayerPrefsX.SetStringArray("invenItems_names", new[] { "Fist", "Desert Eagle" });   // a player with no item of the other kinds
		PlayerPrefsX.SetBoolArray("invenItems_isEquiped", new[] { true, true });
		PlayerPrefsX.SetIntArray("invenItems_quantity", new[] { 1, 1 });
		// Loading without Equipped keeps the two-item inventory written just above.
		Load("dust_single");
		Run("wait 1");
		// Only two items are saved, Fist and the Desert Eagle, and Fist gets no slot on this
		// stage, so the pistol's slot is the only one.
		Assert.Equal(new[] { "slot_Pistol" }, Host.Find("root_slots").transform.Cast<Transform>().Select(t => t.name));
	}
}
