/*
 * NGUI popup manager reached through the static instance. ShowMaskPanel and HideMaskPanel keep
 * activePopups as a stack, slide panels in from y 800 and back out, and keep panel_mask one depth
 * below the top popup, hiding the mask when the stack empties. The Show methods fill a child
 * popup's labels and wrap the caller's callbacks into Action_yes and Action_no, which the
 * inspector buttons fire through OnClick_Ok and OnClick_no. Each wrapper runs its callback and
 * then hides the top popup. Coroutines animate the game result gold counters and the objective
 * banner that shrinks into the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class JPopup : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    [System.Serializable]
    public class Item {
        public AudioClip sound_onShow;
        public UIWidget rootWidget;
    }

    [System.Serializable]
    public class Sound {
        public AudioClip sound_onShowDefault;
        public AudioClip onShowGameResult;
        public AudioClip onShowInGameObjective;
        public AudioClip onShowGameObjectiveHud;
    }

    [FullInspector.InspectorCategory("기본")]public UIWidget popup_countDown;
    [FullInspector.InspectorCategory("기본")]public GameObject popup_gameResult;
    [FullInspector.InspectorCategory("기본")]public UIPanel panel_mask;
    [FullInspector.InspectorCategory("기본")]public GameObject p_popupList;// gameObject of popupPanel prefab
    [FullInspector.InspectorCategory("기본")]public Sound sound;

    // Acivate state popup list
    [FullInspector.InspectorCategory("기본")]public List<GameObject> activePopups;

    // Closing popup invoke one of these action local function
    [FullInspector.NotSerialized] public System.Action Action_yes;
    [FullInspector.NotSerialized] public System.Action Action_no;

    /// <summary>
    /// Set in Awake, so the last JPopup to wake is the one reached; HideCustomPopup goes through
    /// it.
    /// </summary>
    [HideInInspector] public static JPopup instance;

    // one of category being mission compolete and game over.
    [FullInspector.InspectorCategory("게임결과")] public AudioClip sound_goldUp;
    [FullInspector.InspectorCategory("게임결과")] public string lobbySceneName;

    /// <summary>
    /// Holds only the most recently spawned list, which is the one HidePopupList hides.
    /// </summary>
    GameObject ins_popupList;
    /// <summary>
    /// Seeded with the default value in ShowTextField and refreshed by OnChange_textField.
    /// </summary>
    [HideInInspector] public string textInTextField;
    UIInput input;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    // Mask panel.
    public void ShowMaskPanel(UIPanel spawnPanel) {        
        // The panel is parented under this object, reset to unit scale and placed at y 800, then
        // slid to y 0 over 0.5 s on unscaled time, so it still moves while the game's time scale
        // is 0.
        print(spawnPanel.name + "set active..");
        spawnPanel.gameObject.SetActive(true);
        // A popup shown again while open moves to the top of the stack instead of being listed twice.
        activePopups.Remove(spawnPanel.gameObject);
        activePopups.Add(spawnPanel.gameObject);
        // The mask sits one depth under the top popup; e.g. a top popup at depth 10 puts the mask
        // at 9.
        panel_mask.depth = activePopups.Last().GetComponent<UIPanel>().depth-1;
        panel_mask.gameObject.SetActive(true);
        spawnPanel.transform.parent = transform;
        spawnPanel.transform.localScale = Vector3.one;
        spawnPanel.transform.localPosition = new Vector3(0, 800, 0);
        // Ends a slide-out still running, and its deactivation, on a popup shown again.
        LeanTween.cancel(spawnPanel.gameObject);
        LeanTween.moveLocalY(spawnPanel.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuint).useEstimatedTime = true;
    }
    // if delete gameObject after hide. set tag = "PopupDestroyAfterHide".
    public void HideMaskPanel(UIPanel panel) {
        // Slides the panel back up to y 800 while the stack is updated: the mask drops under the
        // new top popup, or is hidden when none remain. Tagged panels are destroyed after 0.5 s.
        LeanTween.moveLocalY(panel.gameObject, 800, 0.5f).setEase(LeanTweenType.easeOutQuint).useEstimatedTime = true;
        activePopups.Remove(panel.gameObject);
        if (activePopups.Count > 0) {
            panel_mask.depth = activePopups.Last().GetComponent<UIPanel>().depth-1;
        } else {
            panel_mask.gameObject.SetActive(false);
        }
        
        if(panel.tag == "PopupDestroyAfterHide") {
            Destroy(panel.gameObject , 0.5f);
        } else {
            // Deactivated once the 0.5 s slide-out has been seen.
            LeanTween.delayedCall(panel.gameObject, 0.5f, () => panel.gameObject.SetActive(false)).useEstimatedTime = true;
        }
    }


    // Game reulst popup ( mission complete, game over)
    // delay is popup animation delay.
    public void ShowGameResult (float delay, bool isSuccess, int achievedGold, int bonusGold) {
        // Stops every coroutine on this object, including a running objective sequence, before the
        // result animation restarts.
        StopAllCoroutines();
        StartCoroutine(IEnum_showGameResult(delay, isSuccess, achievedGold, bonusGold));
    }

    IEnumerator IEnum_showGameResult (float delay, bool isSuccess, int achievedGold, int bonusGold) {
        yield return new WaitForSeconds(delay);

        audio.PlayOneShot(sound.onShowGameResult);

        // Found by this exact child name; the popup snaps to the centre at zero height and springs
        // open over 0.3 s.
        UIWidget popup = transform.FindChild("popup_gameReslut").GetComponent<UIWidget>();
        popup.gameObject.SetActive(true);

        UILabel lb_title = popup.transform.FindChild("lb_title").GetComponent<UILabel>();
        UILabel lb_achievedGold = popup.transform.FindChild("lb_achievedGold").GetComponent<UILabel>();
        UILabel lb_bonusGold = popup.transform.FindChild("lb_bonusGold").GetComponent<UILabel>();
        UILabel lb_totalGold = popup.transform.FindChild("lb_totalGold").GetComponent<UILabel>();

        LeanTween.cancel(popup.gameObject);
        popup.transform.localPosition = Vector3.zero;
        popup.transform.localScale = new Vector3(1, 0, 1);
        popup.alpha = 1;

        if (isSuccess) {
            lb_title.text = JLang.Get("Mission Success", "미션성공");

        } else {
            lb_title.text = JLang.Get("Mission Failure", "미션실패");
        }

        LeanTween.scaleY(popup.gameObject, 1, 0.3f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(1.5f);

        // Each counter ticks from 0 up to its value inclusive, with one step and one sound per
        // 0.05 s; e.g. 20 gold takes 21 steps, about 1.05 s, and 0 still shows once.
        for (int i=0; i<=achievedGold; i++) {
            lb_achievedGold.text = JLang.Get("in Mission : ", "미션중 획득 : ") + i;
            audio.PlayOneShot(sound_goldUp);
            yield return new WaitForSeconds(0.05f);
        }

        for (int i=0; i<=bonusGold; i++) {
            lb_bonusGold.text = JLang.Get("Success Bonus : ", "성공 보너스 : ") + i;
            audio.PlayOneShot(sound_goldUp);
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.3f);

        // After a 0.3 s pause the total recounts from 0 rather than continuing from the two
        // counters.
        int totalGold = achievedGold + bonusGold;
 
        for (int i=0; i<=totalGold; i++) {
            lb_totalGold.text = JLang.Get("Total : ", "합계 : ") + i;
            audio.PlayOneShot(sound_goldUp);
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void OnClick_gameResultOk () {
        // As on quitting a stage: the lobby connects only when offline mode is off, and picks a team anew.
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "team", null } });
        JSceneManager.instance.ShowInterstisialAds();
        App.ins.LoadLevel(lobbySceneName);
    }
    // _________________________________________________________________

    // mission start popup "ready?" "fire at will" "Mission start".
    public void ShowInGameObjective (string title, string msg) {
        // Stopping by name reaches only coroutines started by name, which is why both calls use
        // the string form; a new objective replaces one that is still running.
        StopCoroutine("IEnum_showInGameObjective");
        StartCoroutine("IEnum_showInGameObjective", new string[]{title, msg});
    }

    /// <summary>
    /// Title and message arrive as one array because a coroutine started by name takes a single
    /// argument.
    /// </summary>
    IEnumerator IEnum_showInGameObjective (string[] titleAndMsg) {
        audio.PlayOneShot(sound.onShowInGameObjective);
        UIWidget popup = transform.FindChild("popup_inGameObjective").GetComponent<UIWidget>();
        popup.gameObject.SetActive(true);

        UILabel lb_title = popup.transform.FindChild("lb_title").GetComponent<UILabel>();
        UILabel lb_msg = popup.transform.FindChild("lb_msg").GetComponent<UILabel>();

        LeanTween.cancel(popup.gameObject);
        lb_title.text = titleAndMsg[0];
        lb_msg.text = titleAndMsg[1];
        popup.transform.localPosition = Vector3.zero;
        popup.transform.localScale = new Vector3(1, 0, 1);
        popup.alpha = 1;

        LeanTween.scaleY(popup.gameObject, 1, 0.3f).setEase(LeanTweenType.easeOutBack);

        // After 3 s the popup shrinks to 0.4 scale, moves to x -550 at the HUD's height and fades
        // over 0.5 s; at 0.3 s, before that ends, the HUD takes the same text and the popup is
        // deactivated.
        yield return new WaitForSeconds(3);

        LeanTween.moveLocal(popup.gameObject, new Vector3(-550, transform.FindChild("popup_objectiveHud").localPosition.y, 0), 0.5f);
        LeanTween.scale(popup.gameObject, Vector3.one * 0.4f, 0.5f);
        LeanTween.value(popup.gameObject, (float alpha) => { popup.alpha = alpha; }, 1, 0, 0.5f);

        yield return new WaitForSeconds(0.3f);

        Update_objectiveHud(titleAndMsg[0], titleAndMsg[1]);
        popup.gameObject.SetActive(false);
    }

    /// <summary>
    /// The HUD starts at x -865 and springs to -620 over 0.5 s, while its background fades from 0.5
    /// to 0 after a 0.3 s delay; cancelling first keeps repeated calls from running overlapping
    /// tweens.
    /// </summary>
    public void Update_objectiveHud (string title, string msg) {
        audio.PlayOneShot(sound.onShowGameObjectiveHud);
        UIWidget rt = transform.FindChild("popup_objectiveHud").GetComponent<UIWidget>();
        if (!rt.gameObject.activeSelf) {
            rt.gameObject.SetActive(true);
        }

        UILabel lb_title = rt.transform.FindChild("lb_title").GetComponent<UILabel>();
        UILabel lb_msg = rt.transform.FindChild("lb_msg").GetComponent<UILabel>();
        UISprite spr_bg = rt.transform.FindChild("spr_bg").GetComponent<UISprite>();

        rt.transform.localPosition = new Vector3(-865, rt.transform.localPosition.y, 0);
        spr_bg.alpha = 0.5f;

        lb_title.text = title;
        lb_msg.text = msg;

        LeanTween.cancel(rt.gameObject);
        LeanTween.moveLocalX(rt.gameObject, -620, 0.5f).setEase(LeanTweenType.easeOutBack);
        LeanTween.value(rt.gameObject, (float alpha) => { spr_bg.alpha = alpha; }, 0.5f, 0f, 0.5f).setDelay(0.3f);
    }
    // _________________________________________________________________
    // scrollview + list item template
    // title, itemName(itemValue) * n, btnName * n.
    public void ShowPopupList (string title, string[] itemNames, object[][] itemVals, System.Action<object[]>[] actions) {
        // A fresh list is instantiated and tagged on each call, so HideMaskPanel destroys it on
        // hide; the overloads differ only in which JUiPopupList.Init they forward to.
        ins_popupList = Instantiate(p_popupList) as GameObject;
        ins_popupList.tag = "PopupDestroyAfterHide";
        ShowMaskPanel(ins_popupList.GetComponent<UIPanel>());
        ins_popupList.GetComponent<JUiPopupList>().Init(title, itemNames, itemVals, actions);
    }
    public void ShowPopupList (string title, string[] itemNames, string[] btnName, object[][] itemVals, System.Action<object[]>[] actions) {
        ins_popupList = Instantiate(p_popupList) as GameObject;
        ins_popupList.tag = "PopupDestroyAfterHide";
        ShowMaskPanel(ins_popupList.GetComponent<UIPanel>());
        ins_popupList.GetComponent<JUiPopupList>().Init(title, itemNames, btnName, itemVals, actions);
    }
    public void ShowPopupList (GameObject p_listItem, string title, string[] itemNames, string[] btnName, object[][] itemVals, System.Action<object[]>[] actions) {
        ins_popupList = Instantiate(p_popupList) as GameObject;
        ins_popupList.tag = "PopupDestroyAfterHide";
        ShowMaskPanel(ins_popupList.GetComponent<UIPanel>());
        ins_popupList.GetComponent<JUiPopupList>().Init(p_listItem, title, itemNames, btnName, itemVals, actions);
    }
    public void HidePopupList () {
        HideMaskPanel(ins_popupList.GetComponent<UIPanel>());
    }
    // ___________________________________________________

    public void ShowPopupOk (string title, string msg, System.Action _Action_yes) {
        UIPanel popup = transform.FindChild("popup_ok").GetComponent<UIPanel>();
        ShowMaskPanel(popup);
        popup.transform.FindChild("lb_title").GetComponent<UILabel>().text = title;
        popup.transform.FindChild("lb_msg").GetComponent<UILabel>().text = msg;
        // Both buttons run the same callback. The wrapper reads the top of activePopups when
        // clicked, so it hides whichever popup is on top at that moment.
        Action_yes = () => {
            OnNonListPopupButtonDown(_Action_yes, activePopups.Last());
        };
        Action_no = Action_yes;
    }

    // ___________________________________________________

    // Yes or No popup.
    // Adding Action to callback button's down event.
    public void ShowPopupYesNo (string title, string msg, System.Action _Action_yes, System.Action _Action_no) {
        UIPanel popup = transform.FindChild("popup_yesOrNo").GetComponent<UIPanel>();
        ShowMaskPanel(popup);

        UILabel lb_title = popup.transform.FindChild("lb_title").GetComponent<UILabel>();
        UILabel lb_msg = popup.transform.FindChild("lb_msg").GetComponent<UILabel>();

        lb_title.text = title;
        lb_msg.text = msg;
        Action_yes = () => {
            OnNonListPopupButtonDown(_Action_yes, activePopups.Last());
        };
        Action_no = () => {
            OnNonListPopupButtonDown(_Action_no, activePopups.Last());
        };
    }
    public void HidePopupYesNo () {
        // Runs the no callback, which also hides the popup on top.
        Action_no();
    }
    // ___________________________________________________

    public void ShowTextField (int characterLimit, UIInput.Validation validation, string title, string defalutValue, System.Action _Action_yes, System.Action _Action_no) {
        UIPanel popup = transform.FindChild("popup_textField").GetComponent<UIPanel>();
        ShowMaskPanel(popup);
        popup.transform.FindChild("lb_title").GetComponent<UILabel>().text = title;
        // Kept for OnChange_textField, which reads from it; before any ShowTextField call it is
        // unset.
        input = popup.transform.FindChild("input").GetComponent<UIInput>();
        input.characterLimit = characterLimit;
        input.validation = validation;
        input.value = defalutValue;
        textInTextField = defalutValue;
        Action_yes = () => {
            OnNonListPopupButtonDown(_Action_yes, activePopups.Last());
        };
        Action_no = () => {
            OnNonListPopupButtonDown(_Action_no, activePopups.Last());
        };
    }
    public void OnChange_textField () {
        textInTextField = input.value;
    }
    // ___________________________________________________
    // I don't need popup list and specific template
    // In this case you just spawn popup and assign Action yes and no.'
    public void ShowCustomPopup (UIPanel panel, bool isDestroyAfterHide) {
        // The tag is only ever added here and never cleared, so a panel once marked stays
        // destroy-after-hide.
        audio.PlayOneShot(sound.sound_onShowDefault);
        
        if (isDestroyAfterHide) {
            panel.tag = "PopupDestroyAfterHide";
        }
        ShowMaskPanel(panel);
        LeanTween.moveLocalY(panel.gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuint).useEstimatedTime = true;
    }
    public void HideCustomPopup (UIPanel panel) {
        instance.HideMaskPanel(panel);
    }
    /// <summary>
    /// activePopup is read from the stack before action runs, so a popup the callback opens stays
    /// up and the clicked one is hidden.
    /// </summary>
    void OnNonListPopupButtonDown (System.Action action, GameObject activePopup) {
        action();
        HideMaskPanel(activePopup.GetComponent<UIPanel>());
    }
    // ___________________________________________________

    // click event from unity inspector button.
    public void OnClick_Ok () {
        // Action_yes and Action_no are unset until one of the Show methods that takes callbacks
        // has run.
        Action_yes();
    }

    public void OnClick_no () {
        Action_no();
    }
    // ___________________________________________________
}
