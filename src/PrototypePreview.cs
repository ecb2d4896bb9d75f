/*
 * Draws one prototype card. A locked card is dimmed to 30% alpha and shows a lock sprite and
 * unlock text; an unlocked card shows its level and stat percentages. Both kinds show five module
 * slots. The stats computed in Init are kept and sent with the index through OnPrototypeClick when
 * the card is clicked.
 */
using I2.Loc;
using UnityEngine;

public class PrototypePreview : MonoBehaviour
{
    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private UILabel damageLabel;
    [SerializeField]
    private UILabel attackSpeedLabel;
    [SerializeField]
    private UILabel rangeLabel;

    [SerializeField]
    private UILabel[] modsLevels;
    [SerializeField]
    private UISprite[] modsFrames;
    [SerializeField]
    private UISprite[] modsImages;
    [SerializeField]
    private GameObject[] crackSprites;

    [SerializeField]
    private GameObject lockSprite;

    [SerializeField]
    private Collider myCollider;

    [SerializeField]
    private UIWidget container;

    [SerializeField]
    private UILabel LockLabel;

    public event System.Action<int,TowerStats> OnPrototypeClick;

    private int myIndex;

	public const string ModBorderSpriteName = "mod_border";
    public const string ModBorderActivSpriteName = "mod_border_active";
    public const string EmptyModSpriteName = "empty_mod";

    private TowerStats stat;

    /// <summary>
    /// Token in the localized LockLevel text that is replaced by the unlock level.
    /// </summary>
    private string separator = "%level%";

    public void Init(PrototypeData data, int index)
    {
        myIndex = index;
        if (data.isLock)
        {
            myCollider.enabled = true;
            lockSprite.SetActive(true);
            container.alpha = 0.3f;
            levelLabel.text = ScriptLocalization.Get("Level") + ": 0";
            // The locked branch blanks the slots, but the slot loop after the branch then sets
            // frames, images and cracks from the saved mods anyway.
            for (int i = 0; i < 5; i++)
            {
                modsFrames[i].spriteName = ModBorderSpriteName;
                modsImages[i].spriteName = EmptyModSpriteName;
                crackSprites[i].SetActive(false);
                modsLevels[i].text = string.Empty;
            }
            damageLabel.text = string.Empty;
            attackSpeedLabel.text = string.Empty;
            rangeLabel.text = string.Empty;
            string levelForUnlock = GlobalUnlocker.Link == null ? string.Empty:GlobalUnlocker.Link.GetLevelForUnlockPrototype(index).ToString();
            // If the template contains %level%, the unlock level takes its place; otherwise the
            // template is shown unchanged. With no GlobalUnlocker, the token is replaced by an
            // empty string.
            levelForUnlock = ScriptLocalization.Get("LockLevel").Contains(separator)?ScriptLocalization.Get("LockLevel").Replace(separator,levelForUnlock):ScriptLocalization.Get("LockLevel");
            LockLabel.text = levelForUnlock;
            

        }
        else
        {
            LockLabel.text = string.Empty;
            myCollider.enabled = true;
            lockSprite.SetActive(false);
            container.alpha = 1f;
            levelLabel.text = ScriptLocalization.Get("Level") + ": " + (data.MyUpgrades.Count + 1);
            // stat is only computed here, so a locked card keeps whatever stat it held before.
            stat = Upgrade.ApplyUpgrades(data.GetStartTowerStat, data.MyUpgrades);
            Element el = ScriptableObjectDatabase.Link.GetElement(data.MyElement);
            Element.ApplyElement(stat, el);
            damageLabel.text = StaticHelper.TowerStatsInPercents((int)stat.Damage[0] - 100);
            attackSpeedLabel.text = StaticHelper.TowerStatsInPercents((int)stat.AtkSpeed[0] - 100);
            rangeLabel.text = StaticHelper.TowerStatsInPercents((int)stat.Range[0] - 100);
        }
        // The count is fixed at 5, so the slot arrays and MyModes need at least five entries.
        for (int i = 0; i < 5; i++)
        {
			 // Mods are stored as name_level. For example, mod_a_3 gets the active frame, the
			 // image for mod_a and the label 3, while an empty slot or locked_mod gets the plain
			 // frame and no label.
			 modsFrames[i].spriteName = data.MyModes[i].Length == 0 || data.MyModes[i] == "locked_mod" ? ModBorderSpriteName : ModBorderActivSpriteName;
			 modsImages[i].spriteName = (data.MyModes[i].Length == 0)?EmptyModSpriteName : data.MyModes[i] == "locked_mod"?"locked_mod":ModImageFiller.GetStableModName(data.MyModes[i].Substring(0, data.MyModes[i].LastIndexOf('_')));
             // The crack is shown for any mod that IsModStable rejects.
             crackSprites[i].SetActive(!ModImageFiller.IsModStable(data.MyModes[i]));
             modsLevels[i].text = modsFrames[i].spriteName == ModBorderSpriteName ? string.Empty : data.MyModes[i].Substring(data.MyModes[i].LastIndexOf('_') + 1);
        }
       
    }

       

    private void OnClick()
    {
        // With no subscribers, the click is ignored.
        if (OnPrototypeClick == null) return;
        OnPrototypeClick(myIndex, stat);
    }
}
