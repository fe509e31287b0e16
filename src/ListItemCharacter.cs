/*
 * Shows one character entry in the character list and runs its buy-or-select button. UpdateUi
 * fills the labels from a TpsCharacterInfo and checks TpsUser's purchased names to decide whether
 * the button shows a price or "Select". OnClick_btn then does one of two things: it buys the
 * character with gold or cash, saves the user and equips the character through LockerManager, or
 * it simply equips a character already owned. It then closes the popup. UpdateUi must run before
 * any click, because the click reads the characterInfo and isPurchased values that UpdateUi sets.
 */
using UnityEngine;

public class ListItemCharacter : MonoBehaviour {
    public UILabel          lb_characterName;
    public UILabel          lb_requiredLv;
    public UILabel          lb_hp;
    public UILabel          lb_btn;
    public TpsCharacterInfo characterInfo;

    private PopupCharacterList  popup;
    private LockerManager       manager;
    private bool                isPurchased;



    /// <summary>
    /// Every list entry looks up the first PopupCharacterList and LockerManager in the scene, so
    /// all entries share the same popup and manager.
    /// </summary>
    void Awake() {
        popup = FindObjectOfType<PopupCharacterList>();
        manager = FindObjectOfType<LockerManager>();
    }

    public void UpdateUi(TpsCharacterInfo info) {
        lb_characterName.text = info.characterName;
        lb_requiredLv.text = "requred Lv" + info.requiredLv;
        lb_hp.text = "Hp " + info.hp;
        characterInfo = info;

        // Ownership is matched only by the character name string.
        isPurchased = TpsUser.ins.purchasedCharacterNames.Exists(x => x == info.characterName);
        if (!isPurchased) {
            // A gold price takes precedence over a cash price. If both are above zero, only gold
            // is shown here and only gold is charged on click. If neither is set, the button text
            // is left as it was.
            if (info.price_gold > 0) {
                lb_btn.text = info.price_gold +  " gold";
                lb_btn.color = Color.white;
            }
            else if (info.price_cash > 0) {
                lb_btn.text = info.price_cash + " coin";
                lb_btn.color = Color.white;
            }
        }
        else {
            lb_btn.text = "Select";
            lb_btn.color = Color.red;
        }
    }

    public void OnClick_btn() {
        if (!isPurchased) {
            if (characterInfo.price_gold > 0) {
                // Worked example: with 100 gold and a price of 80, the purchase goes through and
                // leaves 20 gold.
                if (TpsUser.ins.gold >= characterInfo.price_gold) {
                    TpsUser.ins.gold -= characterInfo.price_gold;
                    TpsUser.ins.purchasedCharacterNames.Add(characterInfo.characterName);
                    TpsUser.ins.tpsCharacterInfo = characterInfo;
                    TpsUser.ins.Save_basicStat();
                    TpsUser.ins.Save_purchasedCharacters();
                    JUi.instance.PopMessage(JUi.MsgType.Notice, "You purchased " + characterInfo.characterName + ".", 1f);
                    // Redrawing after the purchase sets isPurchased to true, so the next click
                    // takes the select branch.
                    UpdateUi(characterInfo);
                    manager.SetCharacter(characterInfo);
                }
                else {
                    JPopup.instance.ShowPopupYesNo("Not enough gold", "Do you want to buy some?",
                        delegate{},
                        delegate{});
                    // Returning here skips popup.Hide, so the list stays open after the prompt.
                    return;
                }
           }
           else if (characterInfo.price_cash > 0) {
                if (TpsUser.ins.cash >= characterInfo.price_cash) {
                    TpsUser.ins.cash -= characterInfo.price_cash;
                    TpsUser.ins.purchasedCharacterNames.Add(characterInfo.characterName);
                    TpsUser.ins.tpsCharacterInfo = characterInfo;
                    TpsUser.ins.Save_basicStat();
                    TpsUser.ins.Save_purchasedCharacters();
                    JUi.instance.PopMessage(JUi.MsgType.Notice, "You purchased " + characterInfo.characterName + ".", 1f);
                    UpdateUi(characterInfo);
                    manager.SetCharacter(characterInfo);
                }
                else {
                    JPopup.instance.ShowPopupYesNo("Not enough diamond", "Do you want to buy some?",
                            delegate{},
                            delegate{});
                    return;
                }
           }


        }
        else {
            manager.SetCharacter(characterInfo);
            TpsUser.ins.Save_basicStat();
        }

        // This is reached after a purchase, after selecting an owned character, and also when an
        // unowned character has no price above zero.
        popup.Hide();
    }
}
