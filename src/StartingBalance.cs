/*
 * Asset holding per-wave spawn settings: each wave lists spawns, and each spawn has a delay, an id
 * and packs weighted by percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "startingBalance", menuName = "Balance/Create Starting Balance", order = 2)]
public class StartingBalance : ScriptableObject
{
    //Waves -> spawns -> packs
    public List<WaveBalance> Waves;



    public SpawnBalance GetSpawn(short waveNum, short SpawnId)
    {
        // Throws if waveNum is out of range; otherwise returns the first spawn with a matching id,
        // or null when none matches.
        return Waves[waveNum].Spawns.Find(x => x.SpawnId == SpawnId);
    }

    [Serializable]
    public class PackShare
    {
        public UnitPack Pack;
        public float Percentage;
    }

    [Serializable]
    public class SpawnBalance
    {
        public float Delay;
        public int SpawnId;
        public List<PackShare> Packs;
    }

    [Serializable]
    public class WaveBalance
    {
        public List<SpawnBalance> Spawns;
    }
}
