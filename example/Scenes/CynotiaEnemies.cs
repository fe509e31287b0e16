using UnityEngine;

// The stage's enemies and pickups (issue: weapons, detection, damage, pickups and enemies).
public static partial class Scenes
{
	static void StageEnemies(Transform root) { }
}
