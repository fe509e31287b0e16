/*
 * Shows one item in the item picker and either equips it, if the player owns it, or buys it first
 * and then equips it. UpdateUi links the entry to the slot row that opened the picker and looks
 * the item up in the inventory by name. OnClick_btn changes the equipped flags or spends gold and
 * cash, then saves. It then tells the locker character's TpsWeaponManager to select the item's
 * prefab, redraws the slot row and hides the popup.
 */
using UnityEngine;

public class ListItemItem : MonoBehaviour {
    public UILabel      lb_itemName;
    public UILabel      lb_itemInfo;
    public UILabel      lb_btn;

    private ItemInfo                itemInfo;
    private InvenItemInfo           invenItem;
    private PopupItemList           popup;
    private ListItemEquipedItem     listItem_equiped;
    

    void Awake() {
        popup = FindObjectOfType<PopupItemList>();
    }

    public void UpdateUi(ListItemEquipedItem listItem_equiped, ItemInfo info) {
        this.listItem_equiped = listItem_equiped;
        itemInfo = info;
        // Items are matched by name; a null result means the player does not own the item.
        invenItem = TpsUser.ins.itemsInInven.Find(x => x.itemName == info.itemName);

        if (invenItem != null) {
            lb_btn.color = Color.red;
            lb_btn.text = "Select";
        }
        else {
            lb_btn.color = Color.white;
            if (info.price_gold > 0) {
                // The "N0" format adds thousands separators, so 12000 shows as "12,000" under an
                // English culture.
                lb_btn.text = info.price_gold.ToString("N0") + " gold";
            }
            else {
                // When the gold price is not above zero, the cash price is shown, even if it is
                // zero.
                lb_btn.text = info.price_cash.ToString("N0") + " diamond";
            }
        }

        lb_itemName.text = info.itemName;
        if (info.category == ItemInfo.Type.Etc) {
            lb_itemInfo.text = "Pow. " + info.power
                            + "\nRate " +  info.fireRate             
                            + "\n" + info.maxBulletQuatity + "ea";
        }
        else if (info.category == ItemInfo.Type.Knife) {
            lb_itemInfo.text = "Pow. " + info.power;
        }
        else if (info.category == ItemInfo.Type.Grenade) {
            lb_itemInfo.text = "Pow. " + info.power
                            + "\nRate " +  info.fireRate             
                            + "\n" + info.maxBulletQuatity + "ea";
        }
        else {
            lb_itemInfo.text = "Pow. " + info.power
                            + "\nRate " +  info.fireRate
                            + "\nMag. " + info.magazine
                            + "\nBullets " + info.maxBulletQuatity;
        }
    }

    public void OnClick_btn() {
        // equipedItems is indexed by the category's integer value. This entry is what the slot row
        // shows unless a new item replaces it below.
        InvenItemInfo selectedItemInfo = TpsUser.ins.equipedItems[(int)itemInfo.category];

        if (invenItem != null) {
            // For an owned Etc item, the click only redraws the slot with its current entry and
            // closes the picker. It changes no flags, saves nothing and does not touch the weapon
            // manager.
            if (itemInfo.category == ItemInfo.Type.Etc) {
                print("item category - etc...");
                listItem_equiped.UpdateUi(itemInfo.category, selectedItemInfo, true);
                popup.Hide();
                return;
            }

            InvenItemInfo previousEquipedItemInfo = TpsUser.ins.equipedItems[(int)itemInfo.category];
            // The old item's flag is cleared before the new item is marked equipped.
            if (previousEquipedItemInfo != null) previousEquipedItemInfo.isEquiped = false;

            invenItem.isEquiped = true;
            var newItemInfo = invenItem;
            TpsUser.ins.Save_basicStat();
            TpsUser.ins.Save_itemsInInven();
            selectedItemInfo = newItemInfo;
        }
        else {
            // Both balances must cover their prices. For example, with 500 gold, 3 cash and prices
            // of 300 gold and 0 cash, the purchase passes and leaves 200 gold.
            if (TpsUser.ins.gold >= itemInfo.price_gold && TpsUser.ins.cash >= itemInfo.price_cash) {
                InvenItemInfo previousEquipedItemInfo = TpsUser.ins.equipedItems[(int)itemInfo.category];
                if (previousEquipedItemInfo != null) previousEquipedItemInfo.isEquiped = false;

                TpsUser.ins.gold -= itemInfo.price_gold;
                TpsUser.ins.cash -= itemInfo.price_cash;

                // The new inventory entry is built from this item's name and info and from its
                // maxBulletQuatity, then added to the inventory list.
                var newItemInfo = new InvenItemInfo(itemInfo.itemName, itemInfo, true, 1, itemInfo.maxBulletQuatity);
                TpsUser.ins.itemsInInven.Add(newItemInfo);
                TpsUser.ins.Save_basicStat();
                TpsUser.ins.Save_itemsInInven();
                selectedItemInfo = newItemInfo;
            }
            else {
                JPopup.instance.ShowPopupYesNo("Not enough money", "Do you want to buy some?",
                    delegate{},
                    delegate{});
                return;
            }
        }


        // The LockerManager and its instantiated character are looked up at click time.
        var weaponManager = FindObjectOfType<LockerManager>().ins_character.GetComponent<TpsWeaponManager>();
        weaponManager.SelectItem(itemInfo.prefabName);
        // The slot row is redrawn with either the owned entry or the newly bought one.
        listItem_equiped.UpdateUi(itemInfo.category, selectedItemInfo, true);

        popup.Hide();
    }
}
