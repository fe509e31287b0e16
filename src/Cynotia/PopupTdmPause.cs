using UnityEngine;

namespace Cynotia
{
	/// <summary>
	/// The team-deathmatch panel shown on joining, between lives and rounds, and on Escape (a
	/// JPopup custom popup on this object's UIPanel). Its team buttons start the first spawn of a
	/// round; while the player still has a team the respawn is automatic and they do nothing.
	/// </summary>
	public class PopupTdmPause : MonoBehaviour
	{
		public bool isShown;

		public void Show()
		{
			if (isShown) return;
			isShown = true;
			JPopup.instance.ShowCustomPopup(GetComponent<UIPanel>(), false);
		}

		public void Hide()
		{
			if (!isShown) return;
			isShown = false;
			JPopup.instance.HideCustomPopup(GetComponent<UIPanel>());
		}

		public void OnClick_blue()
		{
			ChooseTeam("blue");
		}

		public void OnClick_red()
		{
			ChooseTeam("red");
		}

		/// <summary>
		/// Leaves the room (MultiGameManager clears the team on OnLeftRoom) and goes back to the lobby.
		/// </summary>
		public void OnClick_leave()
		{
			Hide();
			PhotonNetwork.LeaveRoom();
			App.ins.LoadLevel("cynotia_2_lobby");
		}

		void ChooseTeam(string teamName)
		{
			if (PhotonNetwork.player.customProperties["team"] != null) return;
			Hide();
			FindObjectOfType<MultiGameManager>().Spawn(teamName);
		}
	}
}
