/*
 * Shows or hides a tower's buff badge. An empty icon name hides it; otherwise it shows the icon
 * and a stack count.
 */
using UnityEngine;

public class BuffOnTowerView : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UISprite buffIcon;
    [SerializeField]
    private UILabel buffStack;

#pragma warning restore 0649


    public void UpdateBuff(string icon, int stacks)
    {
        if (icon == string.Empty)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            buffIcon.spriteName = icon;
            // A count of one or less shows nothing, and Charge adds a percent sign, so 25 stacks
            // reads 25%.
            buffStack.text = stacks > 1 ? stacks.ToString() + (icon == "Charge" ? "%" : string.Empty) : string.Empty;
        }
    }
}
