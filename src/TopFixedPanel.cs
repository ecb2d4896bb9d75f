/*
 * Shows the player's gold, crystal, dust and consumable counts and fades a border by the hard-mode
 * flag. Messenger events registered in Awake keep the labels current. Start seeds the labels from
 * PlayerDataHolder when it exists. As an IPanelControl the panel is shown and hidden by activating
 * the object and setting its depth.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TopFixedPanel : MonoBehaviour, IPanelControl
{
    [SerializeField]
    private UIPanel myPanel;

    [SerializeField]
    private UILabel goldLabel;

    [SerializeField]
    private UILabel crystalLabel;

    [SerializeField]
    private UILabel dustLabel;

    [SerializeField]
    private UILabel batteryLabel;

    [SerializeField]
    private UIWidget hardBorder;

    /// <summary>
    /// Half a second; the hard-border fade uses twice this, 1 second.
    /// </summary>
    private float timeToAnimation = .5f;

    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
    }

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy as a pair, so no listener outlives the
        // object.
        Messenger<int>.AddListener("gold_update_event", UpdateGold);
        Messenger<int>.AddListener("crystal_update_event", UpdateCrystal);
        Messenger<int>.AddListener("dust_update_event", UpdateDust);
        Messenger<int>.AddListener("update_consumable_items", UpdatePowerUp);
    }

    void OnDestroy()
    {
        Messenger<int>.RemoveListener("gold_update_event", UpdateGold);
        Messenger<int>.RemoveListener("crystal_update_event", UpdateCrystal);
        Messenger<int>.RemoveListener("dust_update_event", UpdateDust);
        Messenger<int>.RemoveListener("update_consumable_items", UpdatePowerUp);
    }

    void Start()
    {
        // Without player data the labels keep their scene text until the first event arrives.
        if (PlayerDataHolder.Link != null)
        {
            UpdateGold(PlayerDataHolder.Link.Gold);
            UpdateCrystal(PlayerDataHolder.Link.Crystals);
            UpdateDust(PlayerDataHolder.Link.Dust);
            UpdatePowerUp(PlayerDataHolder.Link.ConsumableItems);
            UpdateTopPanel();
        }
    }

    private void UpdatePowerUp(int value)
    {
        batteryLabel.text = value.ToString();
    }

    private void UpdateGold(int value)
    {
        goldLabel.text = value.ToString();
    }

    private void UpdateCrystal(int value)
    {
        crystalLabel.text = value.ToString();
    }

    private void UpdateDust(int value)
    {
        dustLabel.text = value.ToString();
    }

    /// <summary>
    /// int.Parse throws if the label text isn't an integer. The step is the difference divided by
    /// 0.5 seconds, e.g. 100 to 150 gives 100, and the last line always leaves the label at exactly
    /// the new value.
    /// </summary>
    private IEnumerator ChangeValue(int value, UILabel label)
    {
        int oldValue = int.Parse(label.text);
        int step = (int)((value-oldValue) / timeToAnimation);
        
        for (float i = 0; i < timeToAnimation; i+=.1f)
        {
            label.text = (oldValue + step).ToString();
            yield return new WaitForSeconds(.1f);
        }
        label.text = value.ToString();
    }

    #region IPanelControl implementation

    /// <summary>
    /// withAnimation has no effect here; the panel is deactivated at once.
    /// </summary>
    public void Hide(bool withAnimation = true)
    {
        gameObject.SetActive(false);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        // The depth is set before activation, so the panel first draws at the requested depth.
        myPanel.depth = widgetDepth;
        gameObject.SetActive(true);
    }

    #endregion

    public void UpdateTopPanel()
    {
        // Fades to 1 in hard mode and to 0 otherwise; without SetUpdate(true) this tween follows
        // Time.timeScale.
        DOTween.To(() => hardBorder.alpha, x => hardBorder.alpha = x,
            PlayerDataHolder.Link.HardModIsActiv ? 1 : 0,
            timeToAnimation * 2);
    }
}
