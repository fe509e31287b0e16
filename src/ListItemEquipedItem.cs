/*
 * Shows one equipment slot for a single item category and decides what its button does. UpdateUi
 * puts the row into one of four states. Not allowed by the current stage: dimmed and disabled.
 * Locked: offers to unlock for 5 cash. Open but empty: "Buy". Holding an item: "Change", with the
 * item's stats. OnClick_change either opens PopupItemList with every item of this category,
 * passing this row so the chosen entry can redraw it, or spends cash to unlock the slot and
 * redraws the row. The isSlotOpen and canChange flags set by UpdateUi decide which click path
 * runs.
 */
using UnityEngine;

public class ListItemEquipedItem : MonoBehaviour {

    public UILabel lb_itemName;
    public UILabel lb_itemInfo;
    public UILabel lb_btn;

    private ItemInfo.Type   itemCategory;
    private InvenItemInfo   invenItemInfo;
    private bool            isSlotOpen;
    private PopupItemList   popup_itemList;
    private bool canChange;

    void Awake() {
        popup_itemList = FindObjectOfType<PopupItemList>();
    }

    public void UpdateUi(ItemInfo.Type category, InvenItemInfo info, bool isSlotOpen) {
        itemCategory =  category;
        invenItemInfo = info;
        this.isSlotOpen = isSlotOpen;       

        // A category is usable only if the current stage lists it in allowedItemsTypes.
        if (TpsUser.ins.stage.allowedItemsTypes.Exists(x => x == itemCategory)) {
            if (isSlotOpen) {
                canChange = true;
                if (info != null) {

                    // The item's isDisabled flag is cleared here, undoing the flag the not-allowed
                    // branch sets on the same entry.
                    info.isDisabled = false;
                    // The bracketed hex codes are NGUI label colour tags, and "[-]" ends the
                    // colour.
                    lb_itemName.text = "[99ff00]" + itemCategory + "[-] - " + info.itemName;

                    // The stat text depends on the category. Etc and Grenade show power, rate and
                    // count. Knife shows only power. Every other category also shows the magazine.
                    // The "0" format rounds to a whole number and "0.0" to one decimal, so a fire
                    // rate of 1.47 prints as "1.5".
                    if (info.itemInfo.category == ItemInfo.Type.Etc) {
                        lb_itemInfo.text = "Pow. " + info.itemInfo.power.ToString("0")
                                        + "\nRate " +  info.itemInfo.fireRate.ToString("0.0")             
                                        + "\n" + info.itemInfo.maxBulletQuatity.ToString("0") + "ea";
                    }
                    else if (info.itemInfo.category == ItemInfo.Type.Knife) {
                        lb_itemInfo.text = "Pow. " + info.itemInfo.power.ToString("0");
                    }
                    else if (info.itemInfo.category == ItemInfo.Type.Grenade) {
                        lb_itemInfo.text = "Pow. " + info.itemInfo.power.ToString("0")
                                        + "\nRate " +  info.itemInfo.fireRate.ToString("0.0")             
                                        + "\n" + info.itemInfo.maxBulletQuatity.ToString("0") + "ea";
                    }
                    else {
                        lb_itemInfo.text = "Pow. " + info.itemInfo.power.ToString("0")
                                        + "\nRate " +  info.itemInfo.fireRate.ToString("0.0")
                                        + "\nMag. " + info.itemInfo.magazine.ToString("0")
                                        + "\nBullets " + info.itemInfo.maxBulletQuatity.ToString("0");
                }
                    lb_btn.text = "Change";
                }
                else {
                    lb_itemName.text = "[99ff00]" + itemCategory + "[-] - [ff0000]Empty[-]";
                    lb_itemInfo.text = string.Empty;
                    lb_btn.text = "Buy";
                }
            }
            else {
                canChange = false;
                lb_itemName.text = "[99ff00]" + itemCategory + "[-] - [ff0000]Locked[-]";
                lb_itemInfo.text = string.Empty;
                // This price matches the 5 cash that OnClick_change deducts when the slot is
                // unlocked.
                lb_btn.text = "[ffff00]5 diamond[-]";
            }
        }
        else {
            canChange = false;
            if (info != null) {
                info.isDisabled = true;
            }
            // Dims the whole row to a quarter opacity.
            GetComponent<UIWidget>().alpha = 0.25f;
            lb_itemName.text = "[99ff00]" + itemCategory + "[-] - [ff0000]Not allowed[-]" + "\n[sub]in " + TpsUser.ins.stage.s1.sceneName + " mode[/sub]";
            lb_itemInfo.text = string.Empty;
            lb_btn.text = "Disabled";
        }
    }

    public void OnClick_change() {
        // An open slot opens the picker only when canChange is true, so an open slot in a category
        // the stage forbids does nothing.
        if (isSlotOpen) {
            if (!canChange) {
                return;
            }

            var allItemPerCategory = TpsUser.ins.allItems.FindAll(x => x.category == itemCategory);
            popup_itemList.Init(this, allItemPerCategory);
       }
       else {
            if (TpsUser.ins.cash >= 5) { 
                TpsUser.ins.cash -= 5;
                // isSlotOpens is indexed by the category enum's integer value.
                TpsUser.ins.isSlotOpens[(int)itemCategory] = true;
                TpsUser.ins.Save_basicStat();
                TpsUser.ins.Save_slotOpens();
                // Redrawing with true moves the row from the locked state into the empty or filled
                // state.
                UpdateUi(itemCategory, invenItemInfo, true);
                JUi.instance.PopMessage(JUi.MsgType.Notice, "Item slot open!", 1f);
            }
            else {
                JPopup.instance.ShowPopupYesNo("Not enough money", "Do you want to buy some?",
                    delegate{},
                    delegate{});
                return;
            }
       }
    }
}
