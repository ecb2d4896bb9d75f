/*
 * Wraps a fixed array of EncyclopediaGroup sections into one side menu; Awake subscribes to each
 * group's resize and click events, and OnDestroy removes the same handlers. A click is forwarded
 * to OnMenuItemClickEvent, the clicked item becomes the one selected item, and the shared notice
 * object is refreshed from the groups' unread state. Resize stacks the showable groups downward
 * under the first group.
 */
using System;
using UnityEngine;

public class EncyclopediaRightMenu : MonoBehaviour 
{
    #region Fields

    [SerializeField]
    private EncyclopediaGroup[] groups;

    [SerializeField]
    private UIPanel menuPanel;

    [SerializeField]
    private GameObject notice;

    private EncyclopediaMenuItem selectedItem;

    #endregion
    #region MonoBehaviour

    public event Action<string> OnMenuItemClickEvent;

    private void Awake() 
    {
        foreach (var group in groups) 
        {
            group.ResizeEvent += Resize;
            group.OnMenuItemClickEvent += OnMenuItemClick;
        }
    }

    /// <summary>
    /// Asks the groups in array order and stops at the first one that accepts the key, so a key
    /// present in two groups is activated only in the earlier group.
    /// </summary>
    public bool SetActiveNode(string key) 
    {
        foreach (var group in groups) 
        {
            if (group.SetActiveNode(key)) 
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same first-match rule: the item is offered to each group until one group's
    /// CheckItem returns true.
    /// </summary>
    public void InitMenuItem(EncyclopediaStages state, string key) 
    {
        foreach (var group in groups) 
        {
            if (group.CheckItem(state, key)) 
            {
                return;
            }
        }
    }    

    private void OnDestroy() 
    {
        foreach (var group in groups) 
        {
            group.ResizeEvent -= Resize;
            group.OnMenuItemClickEvent -= OnMenuItemClick;
        }
    }

    #endregion

    #region Events

    private void OnMenuItemClick(EncyclopediaMenuItem sender) 
    {
        if (OnMenuItemClickEvent != null) 
        {
            // Listeners receive the key without that prefix, e.g. "Modules/module_title_X" becomes
            // "X"; keys without the prefix pass through unchanged.
            OnMenuItemClickEvent(sender.Key.Replace("Modules/module_title_", string.Empty));
        }

        // The previous item is deselected before the new one is stored, so at most one item is
        // highlighted.
        if (selectedItem != null)
        {
            selectedItem.SetSelected(false);
        }

        selectedItem = sender;
        selectedItem.SetSelected(true);

        CheckUnreadItems();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The notice stays visible if any group reports unread items and is hidden only when none
    /// does.
    /// </summary>
    public void CheckUnreadItems() 
    {
        foreach (var group in groups) 
        {
            if (group.HasUnreadItems()) 
            {
                notice.SetActive(true);
                return;
            }
        }

        notice.SetActive(false);        
    }

    public void HideAll()
    {
        // Each group is expanded with ToggleShow(true) and then deactivated, but the Resize call
        // that follows reactivates the first group and every group whose CanBeShown is true.
        for (int i = 0; i < groups.Length; i++) 
        {
            groups[i].ToggleShow(true);
            groups[i].gameObject.SetActive(false);
        }

        Resize();
    }

    public void Resize()
    {
        // Requires at least one group. The first group is never moved, and stacking starts at its
        // bottom edge: y 0 and height 100 give -100, so the next shown group of height 40 sits at
        // -100 and the one after it at -140. Hidden groups take no space.
        int startLocalValue = (int)groups[0].transform.localPosition.y - groups[0].Height;
        groups[0].gameObject.SetActive(true);

        for (int i = 1; i < groups.Length; i++) 
        {
            if (groups[i].CanBeShown)
            {
                groups[i].gameObject.SetActive(true);
                groups[i].transform.localPosition = new Vector3(groups[i].transform.localPosition.x, startLocalValue, groups[i].transform.localPosition.z);
                startLocalValue -= groups[i].Height;
            }
            else
            {
                groups[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
