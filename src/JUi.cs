/*
 * Scene-wide NGUI message layer reached through the static instance. It shows a sliding text list,
 * a pulsing warning toast, two in-game labels and a center popup, each animated with LeanTween and
 * some with a sound. Most displays first cancel the tweens on their own GameObject, so a new call
 * replaces an animation that is still running instead of overlapping it. Awake loads the three
 * clips and hides the text list. isShowWarning and isShowingMsg record whether the warning or the
 * center message is up, and so decide whether a call restarts the animation or only swaps the
 * text.
 */
using System.Collections;
using FullInspector;
using UnityEngine;

public class JUi : BaseBehavior<FullSerializerSerializer>
{
    public enum MsgType
    {
        Notice,
        Alert,
        Error
    }

    public class Sound
    {
        public AudioClip onShowTextList;
        public AudioClip popMsg;
        public AudioClip error;
    }

    public UILabel lb_gameMsg_lower;
    public UILabel lb_gameMsg_upper;

    public UIWidget toast_warning;
    public UIWidget centerMsg;
    public static JUi instance;
    UIButton[] btns;
    UIScrollView[] scrollViews;

    public UIWidget textListRoot;
    public UITextList textList;

    bool isShowWarning;
    public UILabel lb_warningTitle;
    public UILabel lb_warningMsg;

    bool isShowingMsg;

    Sound sound = new Sound();

    void Awake()
    {
        base.Awake();

        // Each Awake overwrites instance, so callers reach the JUi that woke most recently.
        instance = this;

        sound.onShowTextList = Resources.Load<AudioClip>("global/sounds/WHOOSH Wide Slow (stereo)");
        sound.popMsg = Resources.Load<AudioClip>("global/sounds/gui_024");
        sound.error = Resources.Load<AudioClip>("global/sounds/gui_003");

        textListRoot.alpha = 0;
    }

    /// <summary>
    /// Adds msg and replays the panel: it moves from y 450 to 180 in 0.3 s, stays fully visible
    /// until 2 s, fades over the next 2 s and is deactivated at 4 s. Cancelling first restarts this
    /// timeline for every new message.
    /// </summary>
    public void ShowTextList(string msg)
    {
        LeanTween.cancel(textListRoot.gameObject);
        
        textListRoot.gameObject.SetActive(true);
        textListRoot.transform.localPosition = new Vector3(0, 450);
        textList.Add(msg);
        textListRoot.alpha = 1;
        LeanTween.moveLocalY(textListRoot.gameObject, 180, 0.3f).setEase(LeanTweenType.easeOutQuad);
        audio.PlayOneShot(sound.onShowTextList);

        LeanTween.value(textListRoot.gameObject, ( t ) =>
        {
                textListRoot.alpha = t;
        }, 1, 0, 2).setDelay(2);
        LeanTween.delayedCall(textListRoot.gameObject, 4, ()=>
            {
                textListRoot.gameObject.SetActive(false);
            });
    }

    public void ShowWarning(string title, string msg)
    {
        // The first call starts an endless 0.5 s alpha ping-pong. Calls made while the toast is
        // shown only update the text, so the pulse does not restart.
        if (!isShowWarning)
        {
            LeanTween.cancel(toast_warning.gameObject);
            // Stops a fade-out left from an earlier HideWaring, so it cannot disable the toast
            // after it reappears.
            StopCoroutine ("IEnum_hideWaring");
            isShowWarning = true;
            toast_warning.enabled = true;
            toast_warning.alpha = 0;
            lb_warningTitle.text = title;
            lb_warningMsg.text = msg;
            
            LeanTween.value(toast_warning.gameObject, (t) =>
                {
                    toast_warning.alpha = t;
                },0,1,0.5f)
            .setLoopPingPong();
        }
        else
        {
            lb_warningTitle.text = title;
            lb_warningMsg.text = msg;
        }
    }

    public void HideWaring()
    {
        if (isShowWarning)
        {
            isShowWarning = false;
            // Cancels the ping-pong so that the coroutine's fade alone controls alpha.
            LeanTween.cancel(toast_warning.gameObject);
            StopCoroutine("IEnum_hideWaring");
            StartCoroutine("IEnum_hideWaring");
        }
    }

    IEnumerator IEnum_hideWaring()
    {
        while (toast_warning.alpha > 0)
        {
            // Alpha drops by one unit per second, so from full opacity the toast disappears in
            // about one second, and sooner if the pulse was at a lower point.
            toast_warning.alpha -= Time.deltaTime*1;
            yield return null;
        }
        toast_warning.alpha = 0;
        toast_warning.enabled = false;
    }

    public void PopInGameMessage(string message, float duration)
    {
        LeanTween.cancel(lb_gameMsg_lower.gameObject);
        // Scale is halved from its current value and then tweened back to one. A label left at 1
        // starts at 0.5, but one caught mid-grow at 0.8 starts at 0.4.
        lb_gameMsg_lower.transform.localScale *= 0.5f;
        lb_gameMsg_lower.transform.localPosition = new Vector3(0, -190, 0);
        lb_gameMsg_lower.alpha = 1;
        lb_gameMsg_lower.text = message;
        LeanTween.scale(lb_gameMsg_lower.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuart);
        // The label stays fully visible for duration seconds, then fades over 0.5 s; it is never
        // deactivated.
        LeanTween.value(lb_gameMsg_lower.gameObject, ( t ) =>
        {
            lb_gameMsg_lower.alpha = t;
        }, 1,0,0.5f).setDelay(duration);
    }

    /// <summary>
    /// Same sequence as PopInGameMessage, for the upper label placed at y 100.
    /// </summary>
    public void PopInGameMessage2_upper(string message, float duration)
    {
        LeanTween.cancel(lb_gameMsg_upper.gameObject);
        lb_gameMsg_upper.transform.localScale *= 0.5f;
        lb_gameMsg_upper.transform.localPosition = new Vector3(0, +100, 0);
        lb_gameMsg_upper.alpha = 1;
        lb_gameMsg_upper.text = message;
        LeanTween.scale(lb_gameMsg_upper.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuart);
        LeanTween.value(lb_gameMsg_upper.gameObject, ( t ) =>
        {
            lb_gameMsg_upper.alpha = t;
        }, 1,0,0.5f).setDelay(duration);
    }

    /// <summary>
    /// Alert plays no sound, Error plays the error clip, and Notice or any other value plays the
    /// pop clip. The popup stays up for duration seconds, fades over 0.5 s, and at duration + 0.5 s
    /// is moved to y 800 and deactivated.
    /// </summary>
    public void PopMessage(MsgType type, string message, float duration)
    {
        // Clearing this makes the next Show_msg replay its grow animation.
        isShowingMsg = false;
        LeanTween.cancel(centerMsg.gameObject);

        switch (type)
        {
            case MsgType.Alert:
                break;
            case MsgType.Error:
                audio.PlayOneShot(sound.error);
                break;
            case MsgType.Notice:
            default:
                audio.PlayOneShot(sound.popMsg);
                break;
        }

        centerMsg.gameObject.SetActive(true);
        centerMsg.transform.localScale *= 0.5f;
        centerMsg.transform.localPosition = Vector3.zero;
        centerMsg.alpha = 1;
        centerMsg.GetComponentInChildren<UILabel>().text = message;

        LeanTween.scale(centerMsg.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuart);
        LeanTween.value(centerMsg.gameObject, ( t ) =>
        {
            centerMsg.alpha = t;
        }, 1, 0, 0.5f).setDelay(duration);
        LeanTween.delayedCall(centerMsg.gameObject, duration + 0.5f, ()=>
        {
            centerMsg.transform.localPosition = new Vector3(0, 800, 0);
            centerMsg.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Shows a message with no timeout. Only the first call after a hide animates; later calls just
    /// replace the text. Hide_msg and PopMessage reset this state.
    /// </summary>
    public void Show_msg(string message)
    {
        centerMsg.gameObject.SetActive(true);

        if (!isShowingMsg)
        {
            isShowingMsg = true;
            LeanTween.cancel(centerMsg.gameObject);
            centerMsg.transform.localScale *= 0.5f;
            centerMsg.transform.localPosition = Vector3.zero;
            centerMsg.alpha = 1;
            LeanTween.scale(centerMsg.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutQuart);
        }
        centerMsg.GetComponentInChildren<UILabel>().text = message;
    }

    public void Hide_msg()
    {
        centerMsg.gameObject.SetActive(false);
        isShowingMsg = false;

        centerMsg.transform.localPosition = new Vector3(1500, 0, 0);
    }
}
