/*
 * UI entry that shows or hides its own GameObject and, when clicked, broadcasts "ShowStoryWindow"
 * with its serialized title and message text.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryItem : MonoBehaviour
{
    [SerializeField]
    public UISprite colorSprite;

    [SerializeField]
    public UISprite line;

    [SerializeField]
    public GameObject container;

    [SerializeField]
    private UISprite informationSprite;


    [SerializeField]
    private string titleLabel;

    [SerializeField]
    private string messageLabel;

    [SerializeField]
    private List<UISprite> openedLines = new List<UISprite>();

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnClick()
    {
        // titleLabel and messageLabel are plain serialized strings sent as the two arguments in
        // that order; nothing here changes them at runtime.
        Messenger<string, string>.Broadcast("ShowStoryWindow", titleLabel, messageLabel, MessengerMode.DONT_REQUIRE_LISTENER);

    }
}
