/*
 * Drives the space game's online arena through scripted input and a simulated Photon network. Each
 * test starts a scene with Host.Start and walks to the arena with ToArena, then creates or joins a
 * room. Other players, rooms, RPCs and serialized streams are injected through PhotonNetwork
 * helpers, so the local client reacts as if another client had sent them. Assertions read the
 * shown UI through Shown and Lines, Photon custom properties, and the counters in User.ins.
 * PlayBlue must run before Rival, because Rival copies the shipData property that the local player
 * gets once in a room.
 */
using System.Linq;
using Cynotia;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MultiTests : TestBase
{
	// Walks to the Arena tile, enters it (the room list opens).
	static readonly string[] ToArena = { "wait 1", "tap t_004_000", "wait 1", "click btn_move", "wait 4", "tap t_004_000", "wait 1.5", "click btn_enter", "wait 1" };

	/// <summary>
	/// Joins the chat paragraphs with newlines, so one message can be found with Assert.Contains
	/// wherever it sits in the list.
	/// </summary>
	string Lines() => string.Join("\n", JUi.instance.textList.paragraphs);

	PhotonPlayer me => PhotonNetwork.player;

	// Creates a room from the Arena tile and picks the blue team; returns when the ship is in play.
	void PlayBlue(float round = 300)
	{
		Host.Start("cynotia_2_lobby");
		Run(ToArena);
		// The room list's stage is edited before the form is sent, so this round length goes into
		// the room's content. The default of 300 seconds keeps a round from ending during a test;
		// the timer test passes 10.
		Object.FindObjectOfType<PopupRoomList>().stage.s1.roundDuration = round;
		// The first wait lets the room load and the second lets the ship spawn after the team
		// pick. Callers rely on the ship being in play when this returns.
		Run("click btn_createRoom", "set input_roomTitle Aces", "set input_roomPw 1234", "click btn_next", "wait 2", "click btn_blue", "wait 4");
	}

	GameObject Rival(PhotonPlayer rival, string team = "red")
	{
		// Team, level 3 and a copy of the local player's shipData are set before the ship is
		// created, so the remote ship can be built from them. This reads me.customProperties, so
		// the local player must already hold shipData.
		rival.SetCustomProperties(new Hashtable { { "team", team }, { "lv", 3 }, { "shipData", me.customProperties["shipData"] } });
		// The ship is owned by the rival and placed at x = 400, so the client treats it as another
		// player's ship and not its own.
		return PhotonNetwork.InstantiateAs(rival, "spaceShips/Falcon", new Vector3(400, 0, 0), Quaternion.identity);
	}

	/// <summary>
	/// Looked up on every access and never cached, so a read after a death or a respawn sees the
	/// current ship.
	/// </summary>
	PhotonView MyShip => GameObject.FindWithTag("Player").GetComponentInChildren<PhotonView>();

	JSpaceshipMovement Move => GameObject.FindWithTag("Player").GetComponent<JSpaceshipMovement>();

	[Fact]
	public void LobbyConnectsShowsServerChangesRegionAndBacksOut()
	{
		Host.Start("cynotia_2_lobby");
		// The lobby must be on the main server's app id before it connects.
		Assert.Equal(App.ins.mainServerAppId, PhotonNetwork.PhotonServerSettings.AppID);
		Run("wait 1.1");
		Assert.Equal("Guest", me.name);
		Assert.Equal(1, me.customProperties["lv"]);
		Assert.StartsWith("Guest", (string)me.customProperties["id"]);
		Assert.Contains("Connected successfully.", Shown());
		// The expected text is built around the live value from GetPing because the ping varies.
		// With only the local client the counts are 1 player, 0 in game and 0 rooms.
		Assert.Contains("lb_serverInfo = \"Server : us\\nPing : " + PhotonNetwork.GetPing() + "ms\\nPlayers in Server : 1\\nPlayers on Gaming : 0\\nRooms : 0\"", Shown());

		// Picking the first row of the server list moves the client from us to eu, and it is back
		// inside the lobby within 1.5 seconds.
		Run("click btn_changeServer", "wait 1", "click popup_list(Clone)/Scroll View/listItem(Clone)/btn_select", "wait 1.5");
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Contains("\"Server : eu\\n", Shown());

		// The first Escape only closes the server popup. The second Escape leaves the lobby for
		// the title scene.
		Run("click btn_changeServer", "wait 1", "key Escape", "wait 1");
		Assert.DoesNotContain("popup:", Shown());
		Run("key Escape", "wait 1.5");
		Assert.Equal("cynotia_1_title", Application.loadedLevelName);
	}

	[Fact]
	public void ArenaListsRoomsEmptiestFirstAndJoiningTakesTheRoomSettings()
	{
		Host.Start("cynotia_2_lobby");
		// Two remote rooms: "Full house" with 6 of 8 players, and "Quiet" with 1 of 4 players and
		// a 120-second round.
		Scenes.RemoteRoom("Full house", 8, 6);
		Scenes.RemoteRoom("Quiet", 4, 1, 120);
		Run(ToArena);
		// Sorting rows by descending local y gives top-to-bottom order. The room with fewer
		// players, Quiet, must come first.
		var rows = Object.FindObjectsOfType<PopupRoomListItem>().OrderByDescending(r => r.transform.localPosition.y).ToList();
		Assert.Equal(new[] { "Quiet", "Full house" }, rows.Select(r => r.lb_roomTitle.text));
		Assert.Equal("1/4 Players", rows[0].lb_info1.text);

		// Joining loads the room's scene, and the room's round length of 120 becomes the selected
		// stage. A joining client is not master.
		UICamera.Click(rows[0].transform.FindChild("btn_join").gameObject);
		Run("wait 2");
		Assert.Equal("cynotia_multi1", Application.loadedLevelName);
		Assert.Equal("room_Quiet", PhotonNetwork.room.name);
		Assert.Equal(120, User.ins.selectedStage.s1.roundDuration);
		Assert.False(PhotonNetwork.isMasterClient);
	}

	[Fact]
	public void CreatedRoomCarriesTheFormAndTheMatchSpawnsKillsRespawnsAndLeaves()
	{
		PlayBlue();
		var room = PhotonNetwork.room;
		// The room's "content" property is a Stage.S1 serialized with FullInspector, so it is read
		// back to compare it with the form.
		var s1 = FullInspector.SerializationHelpers.DeserializeFromContent<Stage.S1, FullInspector.FullSerializerSerializer>((string)room.customProperties["content"]);
		Assert.Equal(("Aces", "1234", 2, "cynotia_multi1"), (s1.roomTitle, s1.pw, room.maxPlayers, (string)room.customProperties["sceneName"]));   // the slider left at 0
		Assert.Contains("Guest[-] entered this room.", Lines());
		Assert.Contains("Guest[-] joined [3399ff]blue team.", Lines());
		Assert.Equal("blue", me.customProperties["team"]);
		Assert.True(MyShip);
		Assert.True(MyShip.GetComponent<SpaceShip>().engine.r.audio_engine.isPlaying);
		Assert.Contains("btn_fire", Shown());

		Run("click btn_rivalJoins", "click btn_rivalLeaves");   // left before choosing a team
		Assert.Contains("[00ff00]<Lv.3> Rival[-] left this room.", Lines());
		// A fresh remote player is added, because the earlier rival left before choosing a team.
		var rival = PhotonNetwork.AddRemotePlayer("Rival");
		Rival(rival);
		// 100 damage sent by the rival destroys the local ship. The kill line names the rival, and
		// the death is counted both in User.ins.s and in the Photon property.
		PhotonNetwork.ReceiveRpc(rival, MyShip, "Rpc_applyDmg", rival, 100f, Vector3.forward);
		Run("wait 0.5");
		Assert.Contains("[ff4444]<Lv.3>Rival[-] destroyed [3399ff]<Lv.1>Guest[-].", Lines());
		Assert.Equal((1, 1), (User.ins.s.deaths, (int)me.customProperties["deaths"]));
		Assert.False(MyShip);
		// The ship respawns within 18 seconds, and the fire button comes back with it.
		Run("wait 18");
		Assert.True(MyShip);
		Assert.Contains("btn_fire", Shown());

		PhotonNetwork.RemoveRemotePlayer(rival);
		Assert.Contains("[ff4444]<Lv.3> Rival[-] left this room.", Lines());
		Run("key Escape", "click btn_leave", "wait 2");
		// Leaving the room clears the team property before the lobby loads.
		Assert.Null(me.customProperties["team"]);
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
	}

	[Fact]
	public void OtherShipsAreBuiltMovedFireTakeDamageAndDieThroughRpcs()
	{
		PlayBlue();
		var rival = PhotonNetwork.AddRemotePlayer("Rival");
		var ship = Rival(rival);
		Run("wait 0.2");
		// A remote ship goes on layer 9 with its engine object inactive; StageTests expects layer
		// 8 for the local ship.
		Assert.Equal((9, false), (ship.layer, ship.GetComponent<SpaceShip>().engine.gameObject.activeSelf));
		var view = ship.GetComponent<PhotonView>();
		// The stream sends a position, a rotation, a Vector2 and a float. Within a second the ship
		// must be less than 1 unit from the sent position.
		PhotonNetwork.ReceiveSerialize(view, new Vector3(300, 10, 0), Quaternion.identity, Vector2.zero, 0f);
		Run("wait 1");
		Assert.True(Vector3.Distance(new Vector3(300, 10, 0), ship.transform.position) < 1);

		PhotonNetwork.ReceiveRpc(rival, view, "StartFire", "vulcan");
		Run("wait 0.5");
		// StartFire takes bullets from the pool. 3.5 seconds after StopFire, all of them are
		// inactive again.
		Assert.Contains(PoolManager.ins.GetComponentsInChildren<Bullet>(), b => b.gameObject.activeSelf);
		PhotonNetwork.ReceiveRpc(rival, view, "StopFire", "vulcan");
		Run("wait 3.5");
		Assert.DoesNotContain(PoolManager.ins.GetComponentsInChildren<Bullet>(), b => b.gameObject.activeSelf);

		var ace = PhotonNetwork.AddRemotePlayer("Ace");
		int gone = Rival(ace, "blue").GetComponent<PhotonView>().viewID;
		PhotonNetwork.RemoveRemotePlayer(ace);   // its ship leaves before the rival's guided shot at it arrives
		Run("wait 0.1");
		// The target's viewID no longer exists, so the missile must still launch and fly with no
		// target, and the launcher must play missile_fire.
		PhotonNetwork.ReceiveRpc(rival, view, "Rpc_fireGuidedShot", "missileLauncher", ship.transform.position, Quaternion.identity, gone);
		Assert.Contains(PoolManager.ins.GetComponentsInChildren<JMissile>(), m => m.gameObject.activeSelf && !m.target);
		Assert.Contains("missile_fire", ship.GetComponentInChildren<MissileLauncher>().audio.played);

		PhotonNetwork.ReceiveRpc(rival, view, "Rpc_applyDmg", me, 30f, Vector3.forward);
		var hp = ship.GetComponent<J.Destroyable>();
		// After 30 damage through the RPC the shield is empty and hp is 40.
		Assert.Equal((0f, 40f), (hp.shieldHp, hp.hp));
		PhotonNetwork.ReceiveRpc(rival, view, "Rpc_destroyThis", me);
		// Rpc_destroyThis naming the local player credits it with the kill: 1 kill in both stores
		// and gold 1001.
		Assert.Equal((1, 1, 1001), (User.ins.s.kills, (int)me.customProperties["kills"], User.ins.s.gold));
	}

	[Fact]
	public void CollisionDeathNamesNoKillerAndStillRespawns()
	{
		PlayBlue();
		// The damage has no attacker, so the line names Unknown and deaths stays 0. Only a kill by
		// a player counts as a death, yet the ship still respawns.
		MyShip.GetComponent<J.Destroyable>().ApplyDmg(new J.DamageInfo(Vector3.back, 100));
		Run("wait 0.5");
		Assert.Contains("[ff4444]Unknown[-] destroyed [3399ff]<Lv.1>Guest[-].", Lines());
		Assert.Equal(0, User.ins.s.deaths);
		Run("wait 18");
		Assert.True(MyShip);
	}

	[Fact]
	public void RoundEndsOnTheMastersTimerRemovesShipsAndStartsANewRound()
	{
		// A 10-second round: at 9 seconds the clock reads "00 : 0" followed by one digit, and the
		// ship is still moving within its speed limit.
		PlayBlue(10);
		Run("wait 9");
		Assert.Contains("lb_leftTime = \"00 : 0", Shown());
		Assert.InRange(Move.rigidbody.velocity.magnitude, 1, Move.maxSpeed);
		Run("wait 3");
		// Once time is up the ship is removed and the pause popup opens. Eight seconds later the
		// team is cleared, so the player must pick a team again.
		Assert.False(MyShip);
		Assert.Contains("popup: UI Root/JPopup/popup_tdmPause", Shown());
		Run("wait 8");
		Assert.Null(me.customProperties["team"]);
		Run("click btn_blue", "wait 4");
		Assert.True(MyShip);
		// The new round starts again from 10, so 4 seconds after the team pick the clock reads 08
		// or 09.
		Assert.Matches("lb_leftTime = \"00 : 0[89]\"", Shown());
		Run("wait 4");
		Assert.InRange(Move.rigidbody.velocity.magnitude, 1, Move.maxSpeed);

		// A joined player only shows what the master sends.
		Host.Start("cynotia_2_lobby");
		Scenes.RemoteRoom("Quiet", 4, 1);
		Run(ToArena);
		Run("click btn_join", "wait 2", "click btn_red", "wait 4");
		var mgr = Object.FindObjectOfType<MultiGameManager>().GetComponent<PhotonView>();
		// As a joined client, the timer shows only the float that the master's manager view
		// serializes: 42 is shown as "00 : 42".
		PhotonNetwork.ReceiveSerialize(mgr, 42f);
		Run("wait 2");
		Assert.Contains("lb_leftTime = \"00 : 42\"", Shown());
	}

	[Fact]
	public void AfterAMatchTheStagesShipHasNoHullAndIsWonAndTheNextMatchsShipHasOne()
	{
		PlayBlue();
		// Leaves the arena and travels to tile t_000_000, whose stage is played alone.
		Run("key Escape", "click btn_leave", "wait 2", "tap t_000_000", "wait 1", "click btn_move", "wait 4", "tap t_000_000", "wait 1.5", "click btn_enter", "wait 1");
		// The stage's ship has no SphereCollider. After a won stage, the ship of the next arena
		// match has one with radius 5.
		Assert.Null(MyShip.GetComponent<SphereCollider>());
		Run(StageTests.WinByPlay);
		Run("wait 10");
		Assert.Equal("Mission Success", Text("popup_gameReslut/lb_title"));

		Run("click popup_gameReslut/btn_ok", "wait 3");
		Run(ToArena);
		Run("click btn_createRoom", "click btn_next", "wait 2", "click btn_blue", "wait 4");
		Assert.Equal(5, MyShip.GetComponent<SphereCollider>().radius);
	}

	[Fact]
	public void LosingTheServerReturnsToTheLobbyUnlessAnAdHasTheFocus()
	{
		PlayBlue();
		// While the interstitial flag is set, losing the server leaves the player in the match
		// scene.
		JSceneManager.instance.isInterstisialAdsOpen = true;
		Run("click btn_serverLost", "wait 2");
		Assert.Equal("cynotia_multi1", Application.loadedLevelName);

		PlayBlue();
		Run("click btn_serverLost", "wait 2");
		Assert.Equal("cynotia_2_lobby", Application.loadedLevelName);
		Run("wait 1");
		// Without the flag the client returns to the lobby and is back inside it one second later.
		Assert.True(PhotonNetwork.insideLobby);
	}
}
