/*
 * Fills a popup with one JUiPopupListItem per name, instantiates each under the child named
 * "Scroll View" and stacks them downward, then refreshes the scroll view. The three Init overloads
 * differ in whether items get button labels and which prefab is used. Closing goes through
 * JPopup.instance, just as picking an item does.
 */
using System;
using UnityEngine;

public class JUiPopupList : MonoBehaviour
{
    public UILabel lb_title;
    public GameObject p_listItem;
    public UIWidget spr_bg;
    UIScrollView scrollView;

    void Awake()
    {
        scrollView = GetComponentInChildren<UIScrollView>();
    }

    /// <summary>
    /// Every array is indexed alongside itemNames, so itemVals and actions must be at least as long
    /// or the loop throws. Items sit 110 units apart starting at y 165: 165, 55, -55 and so on. The
    /// background is set 140 wider than the item prefab.
    /// </summary>
    public void Init(string title, string[] itemNames, object[][] itemVals, Action<object[]>[] actions)
    {
        spr_bg.width = p_listItem.GetComponent<UIWidget>().width + 140;
        lb_title.text = title;
        
        for (int i = 0; i < itemNames.Length; i++)
        {
            var item = Instantiate(p_listItem) as GameObject;
            // Assigning transform.parent keeps the instance's world transform, which is why scale
            // and position are set right afterwards.
            item.transform.parent = transform.FindChild("Scroll View");
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 165 - i * 110, 0);
            item.GetComponent<JUiPopupListItem>().Init(this, itemNames[i], itemVals[i], actions[i]);
        }
        
        // Runs after all items are added so the scroll view measures the new content.
        scrollView.ResetPosition();
        scrollView.UpdateScrollbars(true);
    }
    
    public void Init(string title, string[] itemNames, string[] btnNames, object[][] itemVals, Action<object[]>[] actions)
    {
        spr_bg.width = p_listItem.GetComponent<UIWidget>().width + 140;
        lb_title.text = title;
        
        for (int i = 0; i < itemNames.Length; i++)
        {
            var item = Instantiate(p_listItem) as GameObject;
            item.transform.parent = transform.FindChild("Scroll View");
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 165 - i * 110, 0);
            item.GetComponent<JUiPopupListItem>().Init(this, itemNames[i],btnNames[i], itemVals[i], actions[i]);
        }
        
        scrollView.ResetPosition();
        scrollView.UpdateScrollbars(true);
    }

    /// <summary>
    /// Same as the overload above, but the caller's prefab replaces p_listItem both for the items
    /// and for the background width.
    /// </summary>
    public void Init(GameObject _p_listItem, string title, string[] itemNames, string[] btnNames, object[][] itemVals, Action<object[]>[] actions)
    {
        spr_bg.width = _p_listItem.GetComponent<UIWidget>().width + 140;
        lb_title.text = title;

        for (int i = 0; i < itemNames.Length; i++)
        {
            var item = Instantiate(_p_listItem) as GameObject;
            item.transform.parent = transform.FindChild("Scroll View");
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 165 - i * 110, 0);
            item.GetComponent<JUiPopupListItem>().Init(this, itemNames[i],btnNames[i], itemVals[i], actions[i]);
        }

        scrollView.ResetPosition();
        scrollView.UpdateScrollbars(true);
    }

    public void OnClick_close()
    {
        JPopup.instance.HidePopupList();
    }
}
