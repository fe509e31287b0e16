using System;
using System.Collections;
using UnityEngine;

namespace Cynotia
{
	/// <summary>
	/// The space-game HUD: the 3-2-1 countdown (JPopup.popup_countDown), the control and attack
	/// button groups, hit flashes and one-shot sounds (played on this object's AudioSource).
	/// </summary>
	public class GameUiManager : MonoBehaviour
	{
		[Serializable]
		public class R
		{
			public PopupTdmPause popup_tdmPause;
			public UILabel lb_leftTime;
			public GameObject root_controlUi;
			public GameObject root_attackUi;
			public UIWidget effect_shieldDamage;
			public UIWidget effect_bodyDamage;
			public UIWidget effect_hitSuccess;
			public AudioClip audio_countDown;
			public AudioClip audio_countDownEnd;
			public AudioClip audio_lockOn;
			public AudioClip audio_detection;
			public AudioClip audio_collectItem;
		}
		public R r;

		/// <summary>
		/// Started by name and waited on by the game managers: 3, 2, 1 a second each, then the
		/// start word fades out while play begins. The controls stay hidden until the managers show
		/// them after it.
		/// </summary>
		IEnumerator IEnum_countDown()
		{
			HideControlAndAttackUi();
			UIWidget popup = JPopup.instance ? JPopup.instance.popup_countDown : null;
			if (!popup)
			{
				yield return new WaitForSeconds(3f);
				yield break;
			}
			popup.gameObject.SetActive(true);
			UILabel lb = popup.GetComponentInChildren<UILabel>();
			for (int i = 3; i >= 0; i--)
			{
				lb.text = i > 0 ? i.ToString() : JLang.Get("GO!", "출격!");
				LeanTween.cancel(popup.gameObject);
				popup.alpha = 1;
				popup.transform.localScale = Vector3.one * 2;
				LeanTween.scale(popup.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
				PlayAudio(i > 0 ? r.audio_countDown : r.audio_countDownEnd);
				if (i > 0) yield return new WaitForSeconds(1f);
			}
			LeanTween.value(popup.gameObject, (float t) => { popup.alpha = t; }, 1, 0, 0.5f).setDelay(0.5f);
			LeanTween.delayedCall(popup.gameObject, 1f, () => { popup.gameObject.SetActive(false); });
		}

		public void ShowControlUi()
		{
			r.root_controlUi.SetActive(true);
		}

		public void ShowAttackUi()
		{
			r.root_attackUi.SetActive(true);
		}

		public void HideControlAndAttackUi()
		{
			r.root_controlUi.SetActive(false);
			r.root_attackUi.SetActive(false);
		}

		public void ShowDamageEffect(bool onlyShield)
		{
			Flash(onlyShield ? r.effect_shieldDamage : r.effect_bodyDamage);
		}

		public void ShowHitSuccessEffect()
		{
			Flash(r.effect_hitSuccess);
		}

		public void PlayAudio_lockOn()
		{
			PlayAudio(r.audio_lockOn);
		}

		public void PlayAudio_detection()
		{
			PlayAudio(r.audio_detection);
		}

		public void PlayAudio_collectItem()
		{
			PlayAudio(r.audio_collectItem);
		}

		/// <summary>
		/// Shows the widget at full alpha and fades it out over 0.5 s; a new hit restarts it.
		/// </summary>
		void Flash(UIWidget w)
		{
			if (!w) return;
			LeanTween.cancel(w.gameObject);
			w.gameObject.SetActive(true);
			w.alpha = 1;
			LeanTween.value(w.gameObject, (float t) => { w.alpha = t; }, 1, 0, 0.5f);
		}

		void PlayAudio(AudioClip clip)
		{
			if (clip) audio.PlayOneShot(clip);
		}
	}
}
