/*
 * AI balancing settings asset that decides which waves to weigh, which tower types may be bought,
 * the level cap and the upgrade list. GetWaveNums and CalculateFinalEffectiveness walk the same
 * window of past and future waves, chosen by type, so the two must stay in step. GetStrategy
 * overwrites an existing asset with runtime values before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StrategyAsset", menuName = "Balance/Create Strategy", order = 1)]
public class Strategy : ScriptableObject
{
    public short MaxComboLength;

    public short MaxModulesOwned;
    public TowerType[] TowersToUse;
    public short MaxLevelDifference;
    public short MinVariationOfTowers;

    public short MinTowersCount;
    public short FutureWavesPrediction;
    public short PastWavesPrediction;
    public short MaxNewTowersPerWave;

    public StrategyType type;
    public float FutureImportance;
    public float PastImportance;

    public List<MyUpgrade> Upgrades;

    /// <summary>
    /// Unity does not serialize HashSet, so this is only filled at runtime, by GetStrategy.
    /// </summary>
    public HashSet<short> ActiveDropZones;

    /// <summary>
    /// Returns the current wave first. For PostFact and Combined it then adds up to
    /// PastWavesPrediction earlier waves, not below 0. For Oracle and Combined it adds up to
    /// FutureWavesPrediction later waves, each below maxWave. Example: Combined with current 5,
    /// past 2, future 1 and max 10 gives [5, 4, 3, 6]; the CurrentWave type gives [5].
    /// </summary>
    public List<short> GetWaveNums(short currWave, short maxWave)
    {
        var result = new List<short>();
        result.Add(currWave);
        if (type == StrategyType.Combined || type == StrategyType.PostFact)
            for (short i = 0; i < PastWavesPrediction && currWave - i - 1 >= 0; i++)
            {
                result.Add((short)(currWave - i - 1));
            }
        if (type == StrategyType.Combined || type == StrategyType.Oracle)
            for (short i = 0; i < FutureWavesPrediction && currWave + i + 1 < maxWave; i++)
            {
                result.Add((short)(currWave + i + 1));
            }
        return result;
    }

    internal List<TowerType> GetAvailiableTowerTypes(Dictionary<short, TowerBase> allTowers)
    {
        var result = new List<TowerType>();
        if (TowersToUse != null)
            result.AddRange(TowersToUse);
        else
        {
            throw new NotImplementedException();
        }
        // When fewer distinct types are owned than MinVariationOfTowers, the owned types are
        // removed so only new types remain to choose from. Example: minimum 3, owned {A, B} and
        // allowed {A, B, C} leaves [C].
        if (MinVariationOfTowers > 0)
        {
            var types = new HashSet<TowerType>();
            foreach (var pair in allTowers)
                types.Add(pair.Value.MyTowerType);
            if (types.Count < MinVariationOfTowers)
            {
                foreach (TowerType type in types)
                {
                    result.Remove(type);
                }
            }
        }


        return result;
    }

    /// <summary>
    /// Adds onto the existing FinalEffectiveness, so any earlier value is kept. Each wave's score
    /// is divided by the best score for that wave, so the current wave contributes at most 1. A
    /// wave d steps away is weighted by importance^d: PastImportance 0.35 gives 0.35 one wave back
    /// and 0.1225 two back. Both collections need every wave that GetWaveNums would return.
    /// </summary>
    internal void CalculateFinalEffectiveness(AIBalancer.Choice choice, SortedList<short, float> maxEffectiveness, short currWave, short maxWave)
    {
        choice.FinalEffectiveness += choice.Effectiveness[currWave] / maxEffectiveness[currWave];
        if (type == StrategyType.Combined || type == StrategyType.PostFact)
            for (short i = 0; i < PastWavesPrediction && currWave - i - 1 >= 0; i++)
            {
                var wave = (short)(currWave - 1 - i);
                choice.FinalEffectiveness += choice.Effectiveness[wave] / maxEffectiveness[wave] * Mathf.Pow(PastImportance, i + 1);
                if (float.IsNaN(choice.Effectiveness[wave]))
                {
                    Debug.LogError("IsNAaN for " + wave);
                }
            }

        if (type == StrategyType.Combined || type == StrategyType.Oracle)
            for (short i = 0; i < FutureWavesPrediction && currWave + i + 1 < maxWave; i++)
            {
                var wave = (short)(currWave + 1 + i);
                choice.FinalEffectiveness += choice.Effectiveness[wave] / maxEffectiveness[wave] * Mathf.Pow(FutureImportance, i + 1);
                if (float.IsNaN(choice.Effectiveness[wave]))
                {
                    Debug.LogError("IsNAaN for " + wave);
                }
            }

    }

    /// <summary>
    /// Caps levels at the lowest owned level plus MaxLevelDifference, never above 15; with no
    /// towers the cap is 15.
    /// </summary>
    public int GetMaxLevel(Dictionary<short, TowerBase> allTowers)
    {
        var minLevel = int.MaxValue;
        foreach (var tower in allTowers.Values)
        {
            if (tower.Level < minLevel)
            {
                minLevel = tower.Level;
            }
        }
        // The long cast keeps int.MaxValue plus the difference from overflowing when there are no
        // towers.
        return (int)Math.Min((long)minLevel + MaxLevelDifference, 15);
    }

    public enum StrategyType
    {
        PostFact,
        Oracle,
        Combined,
        CurrentWave
    }



    /// <summary>
    /// Mutates and returns the given asset rather than a copy. Type is forced to CurrentWave, so
    /// the past and future settings written here do not affect the two wave-window methods.
    /// </summary>
    public static Strategy GetStrategy(Strategy strategy, HashSet<short> activeDropZones, List<MyUpgrade> upgrades, params TowerType[] types)
    {
        if (upgrades != null)
        {
            strategy.Upgrades = upgrades;
        }
        else
        {
            Debug.LogError("Upgrades are null");
            strategy.Upgrades = new List<MyUpgrade>();
        }
        strategy.MinTowersCount = 3;
        strategy.TowersToUse = types;
        strategy.ActiveDropZones = activeDropZones;
        strategy.type = StrategyType.CurrentWave;
        strategy.FutureImportance = 0.65f;
        strategy.PastImportance = 0.35f;
        strategy.FutureWavesPrediction = 1;
        strategy.MaxLevelDifference = 20;
        return strategy;
    }

    /// <summary>
    /// Pads with Rare entries that all reference the same upgrade, or trims entries from the end,
    /// until Count equals the target.
    /// </summary>
    public void AdjustUpgrades(int upgradesCountTarget, Upgrade upgrade)
    {
        if (Upgrades == null)
        {
            Upgrades = new List<MyUpgrade>();
        }
        var count = Upgrades.Count;
        if (Upgrades.Count < upgradesCountTarget)
        {
            for (int i = Upgrades.Count; i < upgradesCountTarget; i++)
            {
                var newUpgrade = new MyUpgrade();
                newUpgrade.type = UpgradeType.Rare;
                newUpgrade.upgrade = upgrade;
                Upgrades.Add(newUpgrade);
            }
        }
        else if (Upgrades.Count > upgradesCountTarget)
        {
            Upgrades.RemoveRange(upgradesCountTarget, Upgrades.Count - upgradesCountTarget);
        }
    }

    [System.Serializable]
    public class MyUpgrade
    {
        public Upgrade upgrade;
        public UpgradeType type;
    }
}
