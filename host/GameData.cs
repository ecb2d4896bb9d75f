using UnityEngine;

/// <summary>The game's data (the editor's assets), created in its plainest working form.</summary>
public static class GameData
{
    public static void Create()
    {
        Prefabs.Create();
        LevelsData.Create();
    }
}
