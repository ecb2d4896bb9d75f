/*
 * Applies race-specific level rules once game data is parsed. Zerg levels pick a debuff table by
 * the level's StringId and, on wave changes, start timed global debuffs on the energy generator or
 * on tracked towers, including towers built while a debuff runs. Terran levels, and any other
 * race, set up door blockers and rooms, but rooms spawn waves only for the Terran race.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RacialMapCustomizer : MonoBehaviour
{
    [SerializeField]
    private List<TerranLevelData> terranLevelDatas = new List<TerranLevelData>();
    [SerializeField]
    private List<ZergLevelData> zergLevelDatas = new List<ZergLevelData>();
    [SerializeField]
    private ZergMapEffects zme;
    [SerializeField]
    private SpawnManager spawner;
    [SerializeField]
    private EnergyGenerator generator;

    private TerranLevelData selectTerranLevelData;
    private ZergLevelData selectZergLevelData;
    private MapRaceType raceType;
    private int lastLevel;
    /// <summary>
    /// Pending coroutine that lifts the energy block when the debuff time ends; null when none is
    /// pending.
    /// </summary>
    private Coroutine twr;
    /// <summary>
    /// Towers built while Zerg data is selected, kept so that an active debuff also reaches them.
    /// </summary>
    public List<TowerBase> list = new List<TowerBase>();

    /// <summary>
    /// Together with saveDuration this gives the time left on the active debuff, which towers built
    /// later receive.
    /// </summary>
    private float DebuffStartTime = 0;
    private ZergGlobalDebuffType activDebuffType = ZergGlobalDebuffType.None;
    private float saveDuration = 0;

    /// <summary>
    /// The speed debuff takes a quarter of each attacker's base attack speed and the range debuff a
    /// fifth of its base range, so base range 10 loses 2.
    /// </summary>
    private const float deBuffFactor = 0.25f;
    private const float deBuffRangeFactor = 0.2f;

    private void Awake()
    {
        // Each listener added here is removed in OnDestroy under the same name and signature.
        Messenger<bool, int>.AddListener("force_avaleble_change", NewWaveStart);
        Messenger<TowerBase, bool>.AddListener("TowerBuild", OnTowerCreate);
        Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", MapIsLoaded);
    }

    private void OnDestroy()
    {
        Messenger<bool, int>.RemoveListener("force_avaleble_change", NewWaveStart);
        Messenger<TowerBase, bool>.RemoveListener("TowerBuild", OnTowerCreate);
        Messenger<LOADING_ITEMS>.RemoveListener("item_is_loaded", MapIsLoaded);
    }
    
    private void MapIsLoaded(LOADING_ITEMS item)
    {
        if (item != LOADING_ITEMS.GAME_DATA_PARSED)
            return;

        if (DataHolder.Link == null)
            return;

        raceType = DataHolder.Link.LevelRace;
        switch (raceType)
        {
            case MapRaceType.Zerg:
                ZergLoader();
                break;
            case MapRaceType.Terran:
                TerranLoader();
                break;
            default:
                TerranLoader();
                break;
        }
    }

    private void OnTowerCreate(TowerBase noMatter, bool checkPath)
    {
        if (selectZergLevelData == null)
        {
            return;
        }

        list.Add(noMatter);
        // Unity's null check also matches destroyed towers, so they drop out of the list here.
        list.RemoveAll(item => item == null);

        if (activDebuffType == ZergGlobalDebuffType.None)
            return;

        AddBuffToAllTowers();
    }

    private void AddBuffToAllTowers()
    {
        // A 100-second debuff started 30 seconds ago leaves 70. A result outside 0 to
        // saveDuration, as after expiry, applies nothing.
        var duration = saveDuration - (Time.time - DebuffStartTime);
        if (duration > saveDuration || duration <= 0)
            return;
        foreach (var tb in list)
        {
            AddBuffToTower(tb, duration);
        }
    }

    private void ZergLoader()
    {
        selectZergLevelData = null;
        foreach (var data in zergLevelDatas)
        {
            if (data.LevelId == DataHolder.Link.StringId)
            {
                selectZergLevelData = data;
                zme.Init(selectZergLevelData.data);
                break;
            }
        }

        if (selectZergLevelData == null)
        {
            Debug.LogError("Данные уровня зергов не найдены");
            return;
        }
    }

    private void ZergNewWaveStart(bool isAvailiable, int level)
    {
        if (zme == null)
        {
            Debug.LogWarning(" zerg effect is null");
            return;
        }

        if (!isAvailiable)
            zme.UpdateWaves(level + 1);

        // lastLevel keeps a repeated message for the same wave from restarting its debuff. The
        // first entry whose level is level + 1 starts now.
        if (!isAvailiable)
        {
            if (lastLevel == level + 1)
            {
                return;
            }
            lastLevel = level + 1;
            if (selectZergLevelData != null)
            {
                foreach (var zergDebuffDate in selectZergLevelData.data)
                {
                    if (level + 1 == zergDebuffDate.level)
                    {
                        SetDebuff(false, zergDebuffDate.debuffType, zergDebuffDate.duration, level + 1);
                        return;
                    }
                }
            }
        }
        else
        {
            // Looks ahead to the first entry, in list order, with a higher level. SetDebuff with
            // nextDebuff true only cancels a pending energy unblock and starts nothing.
            if (selectZergLevelData != null)
            {
                foreach (var zergDebuffDate in selectZergLevelData.data)
                {
                    if (level < zergDebuffDate.level)
                    {
                        SetDebuff(true, zergDebuffDate.debuffType, zergDebuffDate.duration, zergDebuffDate.level);
                        return;
                    }
                }
            }
            // Reached when no later entry exists; it still clears any pending energy unblock.
            SetDebuff(true, ZergGlobalDebuffType.None, 0, level);
        }
    }

    private void SetDebuff(bool nextDebuff, ZergGlobalDebuffType type, float duration, int level)
    {
        // A new debuff cancels the pending energy unblock from the previous one and lifts the
        // energy block at once.
        if (twr != null)
        {
            StopCoroutine(twr);
            twr = null;
            generator.EnergyBlock = false;
        }
        // saveDuration is set before AddBuffToAllTowers reads it, so a duration of 100 gives each
        // tracked tower the full 100.
        if (type != ZergGlobalDebuffType.None && !nextDebuff)
        {
            DebuffStartTime = Time.time;
            activDebuffType = type;
            StartDebuff();
            saveDuration = duration;
            AddBuffToAllTowers();
            // Started for every debuff type, though only the energy debuff sets the block it
            // lifts.
            twr = StartCoroutine(StopEnergyBuff(duration));
            return;
        }
    }

    private IEnumerator StopEnergyBuff(float dur)
    {
        yield return new WaitForSeconds(dur);
        generator.EnergyBlock = false;
    }

    private void StartDebuff()
    {
        if (activDebuffType == ZergGlobalDebuffType.None)
        {
            return;
        }

        // Only the energy debuff acts here; speed and range act per tower in AddBuffToTower.
        switch (activDebuffType)
        {
            case ZergGlobalDebuffType.None:
                break;
            case ZergGlobalDebuffType.Speed:
                break;
            case ZergGlobalDebuffType.Range:
                break;
            case ZergGlobalDebuffType.Energy:
                generator.EnergyBlock = true;
                break;
            default:
                break;
        }
    }

    private void AddBuffToTower(TowerBase tb, float duration)
    {
        // Towers stay unchanged under the energy debuff, when they are auras, when they hold a
        // consumable buff, or when Buff.AddBuff returns null.
        if(tb == null || activDebuffType == ZergGlobalDebuffType.Energy || tb.IsAura || TowerManager.HasConsumableBuff(tb))
            return;

        var deBuff = Buff.AddBuff(tb.gameObject, null, GetType(), duration, 0, BuffTag.None, false, false);
        if (deBuff == null)
            return;
        var rDelta = new float[tb.MyAttackers.Length];
        var sDelta = new float[tb.MyAttackers.Length];

        // Only the active type's delta is filled and the other stays 0, so one stat changes. Base
        // attack speed 2 under the speed debuff loses 0.5.
        for (int i = 0; i < tb.MyAttackers.Length; i++)
        {
            if (activDebuffType == ZergGlobalDebuffType.Speed)
            {
                sDelta[i] = tb.MyAttackers[i].BaseAttackSpeed*deBuffFactor;
            }
            else if (activDebuffType == ZergGlobalDebuffType.Range)
            {
                rDelta[i] = tb.MyAttackers[i].BaseRange*deBuffRangeFactor;
            }
            tb.MyAttackers[i].MaxRange -= rDelta[i];
            tb.MyAttackers[i].AttackSpeed -= sDelta[i];
        }

        // Each level-up during the buff subtracts the same deltas again from the attackers.
        Action<TowerBase> del = (t) =>
        {
            for (int i = 0; i < tb.MyAttackers.Length; i++)
            {
                deBuff.MyBase.MyAttackers[i].MaxRange -= rDelta[i];
                deBuff.MyBase.MyAttackers[i].AttackSpeed -= sDelta[i];
            }
        };

        tb.OnLevelUpEvent += del;

        // On end, the level-up handler is detached and each attacker index gets its deltas added
        // back once.
        deBuff.OnEnd += () =>
        {
            tb.OnLevelUpEvent -= del;
            for (int i = 0; i < tb.MyAttackers.Length; i++)
            {
                deBuff.MyBase.MyAttackers[i].MaxRange += rDelta[i];
                deBuff.MyBase.MyAttackers[i].AttackSpeed += sDelta[i];
            }
        };
    }

    private void TerranLoader()
    {
        selectTerranLevelData = null;
        foreach (var data in terranLevelDatas)
        {
            if (data.LevelId == DataHolder.Link.StringId)
            {
                selectTerranLevelData = data;
                break;
            }
        }
        if (selectTerranLevelData == null)
        {
            Debug.LogError("Данные уровня тератов не найдены");
            return;
        }

        // All PathBlocker children share the level's door cost list and block time.
        var blockers = gameObject.GetComponentsInChildren<PathBlocker>();
        foreach (var blocker in blockers)
        {
            blocker.SetCost(selectTerranLevelData.doorCost.costs.ToArray());
            blocker.SetBlockTime(selectTerranLevelData.doorCost.duration);
        }

        terranRoom = gameObject.GetComponentsInChildren<TerranRoom>();
        if (terranRoom != null)
        {
            foreach (var room in terranRoom)
            {
                // A room gets the room data at the list position equal to its index, plus the
                // spawner. A room with no such entry stays uninitialized.
                for (int i = 0; i < selectTerranLevelData.roomData.Count; i++)
                {
                    if (room.index == i)
                    {
                        room.Init(selectTerranLevelData.roomData[i]);
                        room.spawner = spawner;
                        break;
                    }
                }
            }
        }
    }

    private TerranRoom[] terranRoom;

    private void TerranNewWaveStart(bool isAvailiable, int level)
    {
        if (!isAvailiable)
        {
            if (terranRoom != null)
            {
                foreach (var room in terranRoom)
                {
                    // On the unavailable change, rooms with a spawner and a Level other than -1
                    // spawn when their Level equals the wave number as given, not plus one.
                    if (room.spawner != null && room.Level != -1)
                    {
                        if (room.Level == level)
                        {
                            room.SpawnUnitWave();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Routes by the race stored in MapIsLoaded; other races get no wave handling.
    /// </summary>
    private void NewWaveStart(bool isAvailiable, int level)
    {
        switch (raceType)
        {
            case MapRaceType.Zerg:
                ZergNewWaveStart(isAvailiable, level);
                break;
            case MapRaceType.Terran:
                TerranNewWaveStart(isAvailiable, level);
                break;
            default:
                break;
        }
    }
}
