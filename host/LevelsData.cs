using UnityEngine;

/// <summary>The levels' layouts (LevelData) and waves (WaveItemObject), one a mission.</summary>
public static class LevelsData
{
    public static void Create()
    {
    }
}
