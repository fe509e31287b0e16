/*
 * Sends chat lines and broadcast messages to every client in the Photon room through RPCs and
 * shows them in an NGUI text list whose label then fades out. Awake must run first: it finds the
 * UI objects by scene name and sets the static instance. Broadcasts go CastMsg → OnRpc_castMsg →
 * AddMsg, and chat goes OnSubmit → SendChat → SendChatMessage → AddMessage. Each shown line
 * cancels the running fade, restores full alpha and starts a new fade.
 */
using UnityEngine;
using System.Linq;
using System.Globalization;

public class ChatAndMsgManager : Photon.MonoBehaviour
{
	private UILabel lb_chatInput;
	private UILabel lb_textArea;
	private UITextList textList;

	private UIInput mInput;

	public static ChatAndMsgManager ins;

	void Awake()
	{
		// Other code reaches CastMsg through this static field, which holds the last instance to
		// run Awake.
		ins = this;

		// A missing object name makes its line throw, because GetComponent is then called on null.
		lb_chatInput = GameObject.Find("lb_chat").GetComponent<UILabel>();
		lb_textArea = GameObject.Find("chat_textArea").GetComponent<UILabel>();
		textList = GameObject.Find ("chat_textList").GetComponent<UITextList> ();
		mInput = GameObject.Find ("input_chat").GetComponent<UIInput> ();
	}


	public void CastMsg (string msg)
	{
		// Outside a room the message is dropped and is not shown locally either.
		if (PhotonNetwork.inRoom)
			photonView.RPC ("OnRpc_castMsg", PhotonTargets.All, msg);
	}

	public void OnSubmit ()
	{
		if (textList != null)
		{
			// Markup is stripped before the check, so input made only of NGUI color tags counts as
			// empty.
			string text = NGUIText.StripSymbols(mInput.value);
			if (!string.IsNullOrEmpty(text))
			{
				SendChat(PhotonTargets.All);
				mInput.value = string.Empty;
				mInput.isSelected = false;
			}
		}
	}

	private void SendChat(PhotonTargets target)
	{
		if (PhotonNetwork.connected)
		{
			string chatText = " " + lb_chatInput.text;
			photonView.RPC("SendChatMessage", target, chatText, (string)PhotonNetwork.player.customProperties["team"]);
			lb_chatInput.text = string.Empty;
		}
	}

	[RPC]
	void SendChatMessage(string text, string teamName, PhotonMessageInfo info)
	{
		AddMessage ("  " + info.sender + ": ", text, teamName);
	}

	[RPC]
	void OnRpc_castMsg (string msg)
	{
		AddMsg (msg);
	}

	void AddMsg (string msg)
	{
		// Cancelling first stops an older fade from lowering alpha after it has been reset to 1.
		LeanTween.cancel (lb_textArea.gameObject);

		lb_textArea.alpha = 1.0f;
		textList.Add (msg);
		LeanTween.value (lb_textArea.gameObject, (t) => {
			lb_textArea.alpha = t;
		}, 1, 0, 1).setDelay (5.0f);
	}

	void AddMessage(string name, string text, string teamName)
	{
		LeanTween.cancel (lb_textArea.gameObject);
		string msg = string.Empty;
		lb_textArea.alpha = 1.0f;
		// "[99ff00]" starts green and "[-]" reverts the color, so only the sender part is tinted.
		msg = "[99ff00]" + name + "[-]:" + text;
		textList.Add (msg);

		LeanTween.value (lb_textArea.gameObject, (t) => {
			lb_textArea.alpha = t;
		}, 1, 0, 1).setDelay (5.0f);
	}

	private string ColorToHex(Color32 color)
	{
		// Alpha is dropped and each channel gives two uppercase hex digits, so (255,128,0) becomes
		// "FF8000".
		return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
	}

	private Color HexToColor(string hex)
	{
		// The first six characters are read as RR, GG, BB. A shorter string makes Substring throw,
		// and non-hex characters make Parse throw.
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}
}
