using UnityEngine;

// The lobby's multiplayer part (issue: multiplayer lobby, rooms and team match).
public static partial class Scenes
{
	static void LobbyMulti(Transform uiRoot) { }
}
