/*
 * Drives one level button: Init switches between the unlocked look and a locked, unclickable look,
 * SetSelect highlights by alpha, and the level name is read back from the label.
 */
using UnityEngine;

public class ModLevelSelecter : MonoBehaviour
{
    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private GameObject locker;
    [SerializeField]
    private new Collider collider;
    public string SelectedLevel { get { return label.text; } }
    public void SetSelect(bool select)
    {
        bg.alpha = select ? 1 : 0.5f;
    }
    public void Init(bool active)
    {
        bg.spriteName = active ? "button_round_inner" : "button_round_gray";
        label.gameObject.SetActive(active);
        // Every button starts unhighlighted at half alpha until SetSelect(true).
        bg.alpha = 0.5f;
        locker.SetActive(!active);
        collider.enabled = active;
    }
}
