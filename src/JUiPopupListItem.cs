/*
 * One row of the popup list. Init fills its labels or image and stores the values and the action;
 * clicking the select button passes those values to the action and then closes the list through
 * JPopup.instance.
 */
using System;
using UnityEngine;

public class JUiPopupListItem : MonoBehaviour
{
    public UILabel lb_itemName;
    public UILabel lb_btn;
    public UI2DSprite uiSpr_img;
    public GameObject btn_select;
    object[] itemVals;
    Action<object[]> act_onClickSelect;

    public void Init(JUiPopupList popupList, string itemName, object[] itemVals, Action<object[]> act)
    {
        lb_itemName.text = itemName;
        this.itemVals = itemVals;
        this.act_onClickSelect = act;

        // Handlers accumulate: each Init call adds one more subscription to the button.
        UIEventListener.Get(btn_select).onClick += OnClick_select;
    }
    
    public void Init(JUiPopupList popupList, string itemName, string btnName, object[] itemVals, Action<object[]> act)
    {
        lb_itemName.text = itemName;
        lb_btn.text = btnName;
        this.itemVals = itemVals;
        this.act_onClickSelect = act;
        
        UIEventListener.Get(btn_select).onClick += OnClick_select;
    }

    public void Init(JUiPopupList popupList, string itemName, Sprite spr_img)
    {
        lb_itemName.text = itemName;
        uiSpr_img.sprite2D = spr_img;
        
        // This overload sets no action or values, so clicking this item only closes the list.
        UIEventListener.Get(btn_select).onClick += OnClick_select;
    }

    void OnClick_select(GameObject go)
    {
        if (act_onClickSelect != null)
            act_onClickSelect(itemVals);
        JPopup.instance.HidePopupList();
    }
}
