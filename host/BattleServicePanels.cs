using UnityEngine;

/// <summary>The battle scene's settings, ads and tutorial parts.</summary>
public static class BattleServicePanels
{
    public static void Configure(Transform sceneRoot)
    {
    }
}
