/*
 * Decides when a level ends by counting the living units in each wave and the souls lost at the
 * exit. Spawn messages raise the count for a unit's wave, and death or unspawn messages lower it.
 * A "wave_is_clear" message goes out when a wave that has already spawned drops to zero. Each soul
 * loss rechecks the result, and so does each death after the last wave has spawned. Losing MaxSoul
 * or more souls ends the game with 0 left; once all waves are empty, the game ends with MaxSoul
 * minus the souls lost.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class GlobalEnemyWatcher : MonoBehaviour
{
    public static GlobalEnemyWatcher Link;

    [SerializeField]
    private int SoulCollect;

    /// <summary>
    /// Loss threshold; "set_max_soul" replaces it and each "add_extra_soul" raises it by one.
    /// </summary>
    private int MaxSoul = 10;

    /// <summary>
    /// Living units per wave number; a wave whose count is zero or less counts as empty.
    /// </summary>
    private Dictionary<short, short> unitsSpawnCount = new Dictionary<short, short>();

    private bool lastWaveWasSpawned = false;

    /// <summary>
    /// -2 is below any wave index from 0 upward, so no "wave_is_clear" is sent before the first
    /// spawn-complete message.
    /// </summary>
    private short indexOfTheLastSpawnedWave = -2;

    /// <summary>
    /// Once this is set, spawn counting, deaths and result checks all return early.
    /// </summary>
    private bool gameEnd = false;

    public void PrintCounts()
    {
        foreach (KeyValuePair<short, short> pair in unitsSpawnCount)
        {
            Debug.LogError(string.Format("count: {0} waveNum: {1}", pair.Value, pair.Key));
        }
    }

    /// <summary>
    /// True when every tracked count is zero or less, and also when no wave has been tracked yet.
    /// </summary>
    private bool AllUnitsAreDead
    {
        get
        {
            foreach (short value in unitsSpawnCount.Values)
            {
                if (value > 0) return false;
            }

            return true;
        }
    }

    private void UnitSpawnEnd(IBaseInfo info)
    {
        UnitBase unit = info as UnitBase;
        if (gameEnd) return;

        if (unit != null)
        {
            if (!unitsSpawnCount.ContainsKey(unit.WaveNum))
            {
                unitsSpawnCount.Add(unit.WaveNum, 1);
            }
            else
            {
                unitsSpawnCount[unit.WaveNum]++;
            }
        }
    }

    private void CheckGameResult()
    {
        if (gameEnd)
            return;

        // This branch broadcasts without setting gameEnd, so a later check can broadcast it again;
        // only the all-dead branch sets gameEnd.
        if (MaxSoul <= SoulCollect)
        {
            Messenger<int, int>.Broadcast("end_game_event", MaxSoul, 0, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (AllUnitsAreDead && lastWaveWasSpawned)
        {
            gameEnd = true;
            // Example: with MaxSoul 10 and 3 souls lost, this reports 10 and 7.
            Messenger<int, int>.Broadcast("end_game_event", MaxSoul, MaxSoul - SoulCollect, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    private void OnUnitDied(UnitBase unit)
    {
        if (unit == null) return;
        if (gameEnd) return;

        // Only units that carried souls and also reached the exit add to the loss. One SoulLost
        // message goes out per soul, using unit.Soul as the count and indexing soulsAi.
        if (unit.HaveSoul && unit.ReachedTheExit)
        {
            SoulCollect += unit.Soul;
            for (int i = 0; i < unit.Soul; i++)
            {
                Messenger<UnitBase, SoulAI>.Broadcast("SoulLost", unit, unit.soulsAi[i], MessengerMode.DONT_REQUIRE_LISTENER);
            }
            Messenger<string, float>.Broadcast("Play_sound", "soul_lost_sound", 0.3f, MessengerMode.DONT_REQUIRE_LISTENER);
            // ClearSoul runs only after every SoulLost message has read soulsAi.
            unit.ClearSoul();
            UpdateSouls();
        }

        if (unit != null)
        {
            if (unitsSpawnCount.ContainsKey(unit.WaveNum))
            {
                unitsSpawnCount[unit.WaveNum] -= 1;
                // The clear message is held back for waves beyond the last spawn-complete index;
                // e.g. with last index 2, a wave 3 unit that dies sends nothing.
                if (unitsSpawnCount[unit.WaveNum] <= 0 && indexOfTheLastSpawnedWave >= unit.WaveNum)
                {
                    Messenger<short, bool>.Broadcast("wave_is_clear", unit.WaveNum, AllUnitsAreDead, MessengerMode.DONT_REQUIRE_LISTENER);
                }
            }
            else
            {
                // A unit whose wave was never counted at spawn only logs an error.
                Debug.LogError("Incosistency with unit spawn counts on Wave: " + unit.WaveNum);
            }
        }

        // Before the last wave spawns, a death without any soul loss does not check the result.
        if (lastWaveWasSpawned)
        {
            CheckGameResult();
        }
    }

    private void OnWaveSpawnComplete(short level, bool lastWave)
    {
        indexOfTheLastSpawnedWave = level;
        lastWaveWasSpawned = lastWave;

        // If the last wave's spawn completes while no unit is alive, the level ends at once;
        // otherwise a later death ends it.
        if (lastWaveWasSpawned && AllUnitsAreDead)
        {
            CheckGameResult();
        }
    }

    private void SetMaxSoul(int max)
    {
        MaxSoul = max;
    }

    private void AddExtraSoul()
    {
        MaxSoul++;
    }

    private void UpdateSouls()
    {
        CheckGameResult();
    }

    void Awake()
    {
        if (Link == null)
        {
            Link = this;
        }

        Messenger<int>.AddListener("set_max_soul", SetMaxSoul);
        Messenger.AddListener("add_extra_soul", AddExtraSoul);

        Messenger<short, bool>.AddListener("new_wave_complite", OnWaveSpawnComplete);

        Messenger<UnitBase>.AddListener("Object_Die_End", OnUnitDied);
        Messenger<UnitBase>.AddListener("UnspawnStart", OnUnitDied);
        Messenger<IBaseInfo>.AddListener("Object_Spawn_Start", UnitSpawnEnd);
    }

    void OnDestroy()
    {
        if (Link != null)
        {
            Link = null;
        }

        Messenger<int>.RemoveListener("set_max_soul", SetMaxSoul);
        Messenger.RemoveListener("add_extra_soul", AddExtraSoul);

        Messenger<short, bool>.RemoveListener("new_wave_complite", OnWaveSpawnComplete);

        Messenger<UnitBase>.RemoveListener("Object_Die_End", OnUnitDied);
        Messenger<UnitBase>.RemoveListener("UnspawnStart", OnUnitDied);
        Messenger<IBaseInfo>.RemoveListener("Object_Spawn_Start", UnitSpawnEnd);
    }
}
