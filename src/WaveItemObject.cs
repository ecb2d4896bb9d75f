using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The waves of one level, found by StringId.
/// </summary>
public class WaveItemObject : ScriptableObject
{
    public string StringId;
    public List<SpawnManager.WaveItem> WaveList = new List<SpawnManager.WaveItem>();

    /// <summary>
    /// Takes the spawner's level id and a copy of its current waves, so later edits to these waves
    /// leave the spawner's own lists alone. The UnitStats inside are shared.
    /// </summary>
    public void Copy(SpawnManager spawner)
    {
        StringId = spawner.StringId;
        WaveList = new List<SpawnManager.WaveItem>();
        foreach (var wave in spawner.CurrentLevelData)
        {
            WaveList.Add((SpawnManager.WaveItem) wave.Clone());
        }
    }
}
