using UnityEngine;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Team-deathmatch spawner of the shooter. The team buttons spawn the first life; JCharacterHealth
/// calls Spawn again with the owner's team after each death.
/// </summary>
public class DeathMatchManager : MonoBehaviour
{
	public List<Transform> spawnPoints_red;
	public List<Transform> spawnPoints_blue;
	public GameObject panel_teamSelect;

	bool isFirstSpawnDone;

	// The locker's Play loads the stage's scene outside a room: the room is made here, as the lobby makes it,
	// once the lobby is reached.
	void Start()
	{
		if (PhotonNetwork.insideLobby)
			OnJoinedLobby();
	}

	void OnJoinedLobby()
	{
		GameRoomManager.CreateRoom();
	}

	public void OnClick_red()
	{
		if (!isFirstSpawnDone) Spawn("red");
	}

	public void OnClick_blue()
	{
		if (!isFirstSpawnDone) Spawn("blue");
	}

	public void Spawn(string teamName)
	{
		// Published before the character exists: its Start (and the remote copies') read them.
		// kills/deaths start at 0 on the first spawn only, so respawns keep the score.
		Hashtable hash = new Hashtable();
		hash.Add("team", teamName);
		hash.Add("lv", TpsUser.ins.lv);
		hash.Add("characterName", TpsUser.ins.tpsCharacterInfo.characterName);
		hash.Add("selectedItemCategory", (int)TpsUser.ins.stage.firstSelectedItemType);
		if (!isFirstSpawnDone)
		{
			hash.Add("kills", 0);
			hash.Add("deaths", 0);
		}
		PhotonNetwork.player.SetCustomProperties(hash);
		isFirstSpawnDone = true;
		if (panel_teamSelect)
			panel_teamSelect.SetActive(false);

		// Any team name other than "blue" uses the red spawn points, as in MultiGameManager.
		List<Transform> spawnPoints = teamName == "blue" ? spawnPoints_blue : spawnPoints_red;
		Transform spawnRoot = spawnPoints[Random.Range(0, spawnPoints.Count)];
		PhotonNetwork.Instantiate("characters/" + TpsUser.ins.tpsCharacterInfo.prefabName, spawnRoot.position, spawnRoot.rotation, 0);
	}
}
