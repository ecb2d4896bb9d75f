using UnityEngine;

/// <summary>The battle scenes, one a race.</summary>
public static class BattleScene
{
    public static void Build(MapRaceType race)
    {
        Transform root = new GameObject("BattleScene").transform;
        BattleServicePanels.Configure(root);
    }
}
