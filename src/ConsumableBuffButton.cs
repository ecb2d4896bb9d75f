/*
 * Shows a count on a button and turns its sprite gray when the count is zero or less; Show also
 * activates the button.
 */
using UnityEngine;

public class ConsumableBuffButton : MonoBehaviour
{
    [SerializeField]
    private UISprite sprite;
    [SerializeField]
    private UILabel countLabel;

    public void Show(int count)
    {
        countLabel.text = count.ToString();

        sprite.spriteName = (count > 0) ? "button_long_inner" : "button_long_gray";
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
