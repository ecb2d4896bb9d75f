/*
 * Stores upgrade levels as a list indexed by level number, each entry holding a cost and its
 * upgrades.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "New Upgrade Tree", menuName = "Create UpgradeTree", order = 3)]
public class UpgradeTree : ScriptableObject
{
    public List<LevelTreeItem> list = new List<LevelTreeItem>();
    public bool isMaxLevel(int level)
    {
        // Any level at or past the entry count is max: with three entries, level 3 returns true.
        return list.Count <= level ? true : false;
    }
    public int GetCostByLevel(int level)
    {
        // Negative or past-the-end levels cost 0 instead of throwing.
        if (list.Count > level && level >= 0)
            return list[level].Cost;
        
        return 0;
    }
    
}
[System.Serializable]
public class LevelTreeItem
{
    public int Cost;
    public List<Upgrade> list = new List<Upgrade>();
}
