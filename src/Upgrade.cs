using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tower upgrade: fractions added to 1 and multiplied into the tower's damage, range and attack
/// speed. Each array holds one value per UpgradeType, indexed by rarity.
/// </summary>
[CreateAssetMenu(fileName = "NewUpgrade", menuName = "Upgrade")]
public class Upgrade : ScriptableObject
{
    /// <summary>
    /// Share of each rarity among the upgrades of a tower: Common, Rare, Legendary.
    /// </summary>
    private static readonly float[] RarityShare = { 0.6f, 0.3f, 0.1f };
    /// <summary>
    /// Points of draw weight lost per upgrade a tower has above its share of a rarity.
    /// </summary>
    private const float WEIGHT_STEP = 10;
    private const float MIN_WEIGHT = 1;
    private const int COST_PER_LEVEL = 100;

    public float[] Damage = new float[3];
    public float[] Range = new float[3];
    public float[] AtkSpeed = new float[3];

    public float DamageBonus(UpgradeType type)
    {
        return Damage[(int)type];
    }

    public float RangeBonus(UpgradeType type)
    {
        return Range[(int)type];
    }

    public float AtkSpeedBonus(UpgradeType type)
    {
        return AtkSpeed[(int)type];
    }

    /// <summary>
    /// Multiplies the upgrades into stats and returns them; AOE gets no bonus. Two +10% damage
    /// upgrades turn 100 into 121.
    /// </summary>
    public static TowerStats ApplyUpgrades(TowerStats stats, List<UpgradeData> upgrades)
    {
        foreach (UpgradeData data in upgrades)
        {
            Upgrade upgrade = ScriptableObjectDatabase.Link.GetUpgradeByData(data);
            if (upgrade == null)
            {
                continue;
            }
            for (int j = 0; j < stats.Damage.Length; j++)
            {
                stats.Damage[j] *= 1 + upgrade.DamageBonus(data.upgradeType);
                stats.Range[j] *= 1 + upgrade.RangeBonus(data.upgradeType);
                stats.AtkSpeed[j] *= 1 + upgrade.AtkSpeedBonus(data.upgradeType);
            }
        }
        return stats;
    }

    /// <summary>
    /// How many of count upgrades are expected to be of the given rarity, e.g. 10 upgrades hold 6
    /// common, 3 rare and 1 legendary.
    /// </summary>
    public static int GetCountUpgradesPerLevel(UpgradeType type, int count)
    {
        return (int)(count * RarityShare[(int)type]);
    }

    /// <summary>
    /// Draw weight of a rarity: 60, 30 and 10 for a tower on its shares, less by 10 for each
    /// upgrade it has above its share and more for each one below, never under 1.
    /// </summary>
    public static float GetPersentage(UpgradeType type, int countAboveShare)
    {
        return Mathf.Max(MIN_WEIGHT, RarityShare[(int)type] * 100 - countAboveShare * WEIGHT_STEP);
    }

    /// <summary>
    /// Gold for the upgrade that brings a tower to the given level: 100 per level.
    /// </summary>
    public static int GetUpgradeCost(int level)
    {
        return level * COST_PER_LEVEL;
    }
}
