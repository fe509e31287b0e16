using UnityEngine;
using static Build;

public static partial class Scenes
{
	static void Tps3Locker()
	{
		TpsBase("2_lobby");
	}
}
