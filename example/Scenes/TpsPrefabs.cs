using UnityEngine;

// The shooter's character and weapon prefabs, registered under their Resources paths.
public static partial class Scenes
{
	static void TpsPrefabs() { }
}
