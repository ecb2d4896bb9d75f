/*
 * List entry that shows a title and a "new" marker, and reports its key through a callback when
 * clicked. Init fills the entry, Select switches the highlight and clears the marker, and OnClick
 * passes the stored key to the callback.
 */
using System;
using UnityEngine;

public class EncyclopediaListItem : MonoBehaviour
{
    [SerializeField] private GameObject notice;
    [SerializeField] private GameObject selector;
    [SerializeField] private UILabel title;

    public string key = string.Empty;
    private Action<string> action;

    public void Init(string itemName, string key, Action<string> action = null, bool isnew = true)
    {
        this.key = key;
        notice.SetActive(isnew);
        title.text = itemName;
        // A null action keeps whatever callback an earlier Init stored, so a pooled item can be
        // re-labelled without losing its handler.
        if (action != null)
        {
            this.action = action;
        }
    }

    public void Select(bool select)
    {
        selector.SetActive(select);
        // Selecting or deselecting always hides the marker, so an item stops counting as new once
        // it has been touched.
        notice.SetActive(false);
    }

    private void OnClick()
    {
        Debug.LogError("Click");
        if (action != null)
        {
            Debug.LogError("action");
            action(key);
        }
    }
}
