/*
 * Fills one news list entry with its title and description and shows the unread marker only while
 * the item is unread.
 */
using UnityEngine;

public class NewsElement : MonoBehaviour
{
    [SerializeField]
    UILabel titlle;

    [SerializeField]
    GameObject readChecker;

    public string titlleString = string.Empty;
    public string descritprion = string.Empty;

    public void SetData(string text, bool isRead, string description)
    {
        readChecker.SetActive(!isRead);
        titlle.text = text;
        titlleString = text;
        descritprion = description;
    }
}
