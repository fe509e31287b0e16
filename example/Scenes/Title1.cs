using UnityEngine;
using static Build;

public static partial class Scenes
{
	// Shooter title: the game's name and a start button to the lobby.
	static void Title1()
	{
		var ui = TpsBase("2_lobby");
		Label("lb_title", ui, "TPS");
		Label("lb_version", ui, "ver 1.0");
		Add<VersionChecker>("VersionChecker", ui);
		LangLabel("Label", Button("btn_start", ui, () => App.ins.LoadLevel("2_lobby")).transform, "Start", "시작");
	}
}
