/*
 * Runs the skill window for three skills: double damage, energy and stun. Each round button's
 * GameObject name identifies its skill. SkillButtonClick uses that name to pick localized texts
 * and reads the stats for the player's level from the skill's DataItems list, adding next-level
 * stats and an upgrade cost when a higher entry exists. Show calls Init to lock unowned skills and
 * select the player's chosen skill, then opens the window. Upgrade and use act on the last
 * selected button's skill, and an unaffordable upgrade offers to open the shop's metamaterials
 * tab.
 */
using UnityEngine;

public class SkillPanel : MonoBehaviour, IPanelControl
{
    [SerializeField]
    private UIPanel myPanel;
	[SerializeField]
	private Transform leftBoreder;
	[SerializeField]
	private Transform rightBorder;
	[SerializeField]
	private UITexture blackBg;
	[SerializeField]
	private UIWidget container;
	[SerializeField]
	private GameObject panelBg;
	[SerializeField]
	private RoundButtonForSkill ddButton;
	[SerializeField]
	private RoundButtonForSkill energyButton;
	[SerializeField]
	private RoundButtonForSkill stunButton;
	[SerializeField]
	private LongButton upgradeButton;
	[SerializeField]
	private LongButton useButton;
	[SerializeField]
	private UILabel skillTitle;
	[SerializeField]
	private UILabel skillLevel;
	[SerializeField]
	private UILabel skillDesc;
	[SerializeField]
	private UILabel skillStats;
	[SerializeField]
	private UILabel skillDuration;
    [SerializeField]
    private UILabel skillStatsNext;
    [SerializeField]
    private UILabel skillDurationNext;
    [SerializeField]
    private Collider exitCollider;

    [SerializeField]
    private GameObject NextLevelLabel;

    [SerializeField]
    private ShopPanel shopPanel;

	/// <summary>
	/// Button whose skill the labels show. Show activates it right after Init, and upgrade and use
	/// read its name.
	/// </summary>
	private RoundButtonForSkill lastButton;

	private int absBorderPosition;

    public int Depth { get { return myPanel.depth; } }

	/// <summary>
	/// A skill with level 0 or below is locked. The player's selected skill is then clicked through
	/// SkillButtonClick, which also sets lastButton.
	/// </summary>
	private void Init()
	{
        ddButton.SetLock((PlayerDataHolder.Link.GetLevelSkill(SkillType.DoubleDamage) <= 0));
        energyButton.SetLock((PlayerDataHolder.Link.GetLevelSkill(SkillType.Energy) <= 0));
        stunButton.SetLock((PlayerDataHolder.Link.GetLevelSkill(SkillType.Stun) <= 0));

        switch (PlayerDataHolder.Link.SelectSkill)
		{
		case SkillType.DoubleDamage:
			SkillButtonClick(ddButton);
			break;
		case SkillType.Energy:
			SkillButtonClick(energyButton);
			break;
		case SkillType.Stun:
			SkillButtonClick(stunButton);
			break;
		}
	}

	public void Hide(bool withAnimation = true)
    {
        if(!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
		
    }

	public void Show(int widgetDepth,object[] parametres=null)
	{
		// Init runs before the open animation, so labels and buttons are already filled;
		// lastButton is activated again afterwards.
		Init();	
        myPanel.depth = widgetDepth;

		StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
        lastButton.Activate(true);
	}

	public void UpgradeButtonClick()
	{	
		// DataItems holds one entry per level, so entry level-1 is the current level. An upgrade
		// is tried only while an entry at index level exists: at level 2 with 3 entries, it
		// charges entry 1's cost.
		SkillType type=GetSkillTypeByName(lastButton.name);
		int level=PlayerDataHolder.Link.GetLevelSkill(type);
		
        SkillData skillData = ScriptableObjectDatabase.Link.GetSkillByType(type);
		if(skillData.DataItems.Count>level)
		{
			if(PlayerDataHolder.Link.CanSpendGold(skillData.DataItems[level-1].Cost))
			{
				PlayerDataHolder.Link.UpgradeSkill(type, skillData.DataItems[level-1].Cost);
				// The gift panel gets a skill transaction that carries the new level and the skill
				// type as an int.
				Messenger<object[]>.Broadcast("show_gift_panel", new object[]{ new TransactionData(){type=TransactionType.SKILL, IntValue=level+1, IntDopValue=(int)type}}, MessengerMode.DONT_REQUIRE_LISTENER);
			}
			else
			{
				// Not enough gold. The confirm window's callback opens the shop on its
				// metamaterials tab.
				Messenger<string, System.Action>.Broadcast( "show_confirm_window", I2.Loc.ScriptLocalization.Get("Panels/Go_to_shop_metamaterials"), delegate{ CallToShop(); }, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
		// Refreshes the labels and buttons whether or not the upgrade happened.
		SkillButtonClick(lastButton);
	}

    private void CallToShop()
    {
        // The shop is shown through the show_panel message with "metamaterials", which
        // ShopPanel.Show maps to that tab.
        Messenger<IPanelControl, object[]>.Broadcast("show_panel", shopPanel, new object[] { "metamaterials" }, MessengerMode.DONT_REQUIRE_LISTENER);
    }

	public void UseButtonClick()
	{
        PlayerDataHolder.Link.UseSkill(GetSkillTypeByName(lastButton.name));
		// The use button turns off right after use. SkillButtonClick enables it only for a skill
		// other than the selected one.
		useButton.Init(false);
	}

	/// <summary>
	/// Any name other than skill_dd or skill_energy maps to Stun.
	/// </summary>
	private SkillType GetSkillTypeByName(string name)
	{
		return name=="skill_dd"?SkillType.DoubleDamage: (name=="skill_energy"?SkillType.Energy:SkillType.Stun);
	}

	public void SkillButtonClick(RoundButtonForSkill button)
	{	
		SkillType type=GetSkillTypeByName(button.name);
		int level=PlayerDataHolder.Link.GetLevelSkill(type); 

        // Locked skills are ignored, so lastButton and the labels keep showing the previous skill.
        if(level <= 0)
        {
            return;
        }
		
        SkillData skillData = ScriptableObjectDatabase.Link.GetSkillByType(type);
		
		if(lastButton!=null)
		{
			lastButton.Activate(false);
		}
		
		lastButton=button;
		lastButton.Activate(true);

        skillTitle.text = I2.Loc.ScriptLocalization.Get("Skills/Skill") + ": [78fff7]" + I2.Loc.ScriptLocalization.Get(button.name == "skill_dd" ? "Skills/Skill_dd_title" : (button.name == "skill_energy"?"Skills/Skill_energy_title":"Skills/Skill_stun_title")) + "[-]";
        skillDesc.text = I2.Loc.ScriptLocalization.Get(button.name == "skill_dd"?"Skills/Skill_dd_desc":(button.name == "skill_energy"?"Skills/Skill_energy_desc":"Skills/Skill_stun_desc"));
        skillLevel.text = I2.Loc.ScriptLocalization.Get("Level") + " " + level;
        // Energy fills %energy% with the factor times 100 and no percent sign; the others fill
        // %damage% with a percent sign. A factor of 0.5 gives ": 50" or ": 50%".
        skillStats.text = I2.Loc.ScriptLocalization.Get(button.name == "skill_dd"?"Skills/Skill_damage_increase":(button.name == "skill_energy"?"Skills/Skill_energy_increase":"Skills/Skill_stun_damage"))
            .Replace(button.name == "skill_energy" ? "%energy%" : "%damage%", button.name == "skill_energy" ? 
                string.Format(": {0}", skillData.DataItems[level-1].Factor*100f) : string.Format(": {0}%", skillData.DataItems[level-1].Factor*100f));

        skillDuration.text = I2.Loc.ScriptLocalization.Get("Skills/Skill_time").Replace("%time%", skillData.DataItems[level-1].Duration.ToString());
        
        // Next-level values turn green only where they differ from the current level. The cost
        // shown is entry level-1's, the same one UpgradeButtonClick charges.
        if(skillData.DataItems.Count>level)
		{
            skillStatsNext.text = I2.Loc.ScriptLocalization.Get(button.name == "skill_dd"?"Skills/Skill_damage_increase":(button.name == "skill_energy"?"Skills/Skill_energy_increase":"Skills/Skill_stun_damage"))
                .Replace(button.name == "skill_energy" ? "%energy%" : "%damage%",
                    (skillData.DataItems[level].Factor != skillData.DataItems[level-1].Factor?": [00ff00]" : ": [ffffff]") + (button.name == "skill_energy" ?
                    string.Format("{0}", skillData.DataItems[level].Factor*100f) : string.Format("{0}%", skillData.DataItems[level].Factor*100f)) + "[-]");

            skillDurationNext.text = I2.Loc.ScriptLocalization.Get("Skills/Skill_time").Replace("%time%",
                skillData.DataItems[level].Duration != skillData.DataItems[level-1].Duration?string.Format(": [00ff00]{0}[-]",skillData.DataItems[level].Duration):skillData.DataItems[level].Duration.ToString());
            upgradeButton.gameObject.SetActive(true);
            NextLevelLabel.SetActive(true);
            upgradeButton.Init(PlayerDataHolder.Link.CanSpendGold(skillData.DataItems[level-1].Cost), skillData.DataItems[level - 1].Cost.ToString());
		}
		else
		{
			upgradeButton.gameObject.SetActive(false);
            NextLevelLabel.SetActive(false);
            skillStatsNext.text = string.Empty;
            skillDurationNext.text = string.Empty;
		}

		// Use is enabled only for a skill that is not already the player's selected one.
		useButton.Init(type != PlayerDataHolder.Link.SelectSkill);
	}
}
