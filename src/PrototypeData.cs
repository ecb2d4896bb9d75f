/*
 * Serializable record of a prototype's element, modes, lock flag and upgrades; it counts upgrades
 * of one type and builds fresh starting tower stats from the start constants.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
public class PrototypeData
{
    public const float StartDamage = 100f;
    public const float StartRange = 100f;
    public const float StartAtkSpeed = 100f;
    public const string LockSpriteName = "locked_mod";
    public int CountReRoll;
    
    public PrototypeData(string[] modes, ElementType element)
    {
        // Stores the caller's array itself, replacing the five-element default that the field
        // initializer assigns first.
        MyModes = modes;
        MyElement = element;
    }
    public ElementType MyElement;
    public bool isLock = true;


    /// <summary>
    /// Scans every entry of MyUpgrades and counts those whose upgradeType equals the argument; an
    /// empty list gives 0.
    /// </summary>
    public int GetCountUpgradeByType(UpgradeType type)
    {
        int counter = 0;
        foreach (UpgradeData data in MyUpgrades)
        {
            if (data.upgradeType == type)
            {
                counter++;
            }
        }
        return counter;
    }

    public List<UpgradeData> MyUpgrades = new List<UpgradeData>();

    public List<UpgradeData> NexLevelUpgrades = new List<UpgradeData>();

    public string[] MyModes = new string[5];

    /// <summary>
    /// Builds a new TowerStats on every read, with one-element arrays, e.g. Damage {100}, and AOE
    /// holding a single 0.
    /// </summary>
    public TowerStats GetStartTowerStat
    {
        get
        {
            return new TowerStats
            {
                Damage = new float[] { StartDamage },
                AtkSpeed = new float[] { StartAtkSpeed },
                Range = new float[] { StartRange },
                AOE = new float[1]
            };
        }
    }

    public override string ToString()
    {
        return "Is lock:" + isLock + " Upgrades count:" + MyUpgrades.Count + " Element:" + MyElement;
    }
}
