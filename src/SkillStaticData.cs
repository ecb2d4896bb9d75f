/*
 * Static helpers that store the chosen active skill and per-skill levels in PlayerPrefs and read
 * per-level duration, factor and cost from skill data. The level comes from
 * PlayerDataHolder.GetLevelSkill and is used as a zero-based index into DataItems. An index past
 * the end is clamped to the last item, and an empty list yields 0. Duration, NextDuration and
 * Factor read ScriptableObjectDatabase, while GetCost, NextFactor and IsBlock read
 * MyAssetStaticManager.
 */
using UnityEngine;

public static class SkillStaticData
{
    static public string ActivSkill = "activ_skill";

    static private string Duration_const = "Duration_const_";
    static private string Level_const = "Level_const_";

    static private float minDuration = 7f;
    static private float minFactor = 1f;

    /// <summary>
    /// An unset key yields the enum value 0.
    /// </summary>
    static public SkillType GetActivSkill()
    {
        return (SkillType)PlayerPrefs.GetInt(ActivSkill, 0);
    }

    static public void SetActivSkill(SkillType type)
    {
        PlayerPrefs.SetInt(ActivSkill, (int)type);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The skill stays locked while its missionToOpen is greater than the completed mission count.
    /// With missionToOpen 5 and 5 missions completed, it is open.
    /// </summary>
    static public bool IsBlock(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetCountMissionsComplite;
        return MyAssetStaticManager.Link.GetSkill(type).missionToOpen > lvl;
    }

    /// <summary>
    /// Writes the current level plus one under Level_const followed by the enum name, then saves
    /// PlayerPrefs at once.
    /// </summary>
    static public void LevelUp(SkillType type)
    {
        PlayerPrefs.SetInt(Level_const + type.ToString(), PlayerDataHolder.Link.GetLevelSkill(type) + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Types not listed here return an empty sprite name.
    /// </summary>
    static public string GetSpriteName(SkillType type)
    {
        switch (type)
        {
            case SkillType.DoubleDamage:
                return "8"; // Дигідрацилоратор, костиляка (damage)
            case SkillType.Energy:
                return "10"; // ОЗП
            case SkillType.Stun:
                return "0"; //Сковувач (soul stun)
            default:
                return string.Empty;
        }
    }

    static public float Duration(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetLevelSkill(type);

        SkillData data = ScriptableObjectDatabase.GetSkillByTypeS(type);

        if (data.DataItems.Count == 0)
        {
            return 0;
        }

        // With 3 data items, level 5 is clamped to item 2, while level 1 reads item 1.
        return lvl >= data.DataItems.Count ? data.DataItems[data.DataItems.Count - 1].Duration : data.DataItems[lvl].Duration;
    }

    /// <summary>
    /// Looks one level ahead. At or past the last item it returns the same value as Duration.
    /// </summary>
    static public float NextDuration(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetLevelSkill(type) + 1;

        SkillData data = ScriptableObjectDatabase.GetSkillByTypeS(type);

        if (data.DataItems.Count == 0)
        {
            return 0;
        }

        return lvl >= data.DataItems.Count ? data.DataItems[data.DataItems.Count - 1].Duration : data.DataItems[lvl].Duration;
    }
    static public float Factor(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetLevelSkill(type);

        SkillData data = ScriptableObjectDatabase.GetSkillByTypeS(type);

        if (data.DataItems.Count == 0)
        {
            return 0;
        }

        return lvl >= data.DataItems.Count ? data.DataItems[data.DataItems.Count - 1].Factor : data.DataItems[lvl].Factor;
    }

    /// <summary>
    /// The level is read before the null check. A missing manager or an empty list gives cost 0.
    /// </summary>
    static public int GetCost(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetLevelSkill(type);
        if (MyAssetStaticManager.Link == null)
        {
            return 0;
        }

        SkillData data = MyAssetStaticManager.Link.GetSkill(type);

        if (data.DataItems.Count == 0)
        {
            return 0;
        }

        return lvl >= data.DataItems.Count ? data.DataItems[data.DataItems.Count - 1].Cost : data.DataItems[lvl].Cost;
    }

    static public float NextFactor(SkillType type)
    {
        int lvl = PlayerDataHolder.Link.GetLevelSkill(type) + 1;

        // A missing manager yields minFactor (1), while an empty data list yields 0.
        if (MyAssetStaticManager.Link == null)
        {
            return minFactor;
        }

        SkillData data = MyAssetStaticManager.Link.GetSkill(type);

        if (data.DataItems.Count == 0)
        {
            return 0;
        }

        return lvl >= data.DataItems.Count ? data.DataItems[data.DataItems.Count - 1].Factor : data.DataItems[lvl].Factor;
    }
}
