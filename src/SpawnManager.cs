/*
 * Runs a level's waves. On "game_start" it picks the wave list whose id matches
 * DataHolder.Link.StringId, preloads units and counts down to the first wave. Each wave starts one
 * coroutine per spawn point. MainSpawn waits until all of them finish, broadcasts completion,
 * waits TimeToKillWave and then schedules the next wave. A "wave_is_clear" message with every unit
 * dead can advance sooner, and so can a user request. CanSendNextWave works as a lock: NexWave
 * clears it, GoToNextWave sets it only while waves remain, and every change is broadcast. Nested
 * classes hold the wave, spawn point and timing data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour {

    private Spawner spawner;
    /// <summary>
    /// Indexed by SpawnPointData.Path; units spawn at that path's first BasePath point.
    /// </summary>
    public List<MyPath> path = new List<MyPath>();
    public List<WaveItemObject> LevelsData = new List<WaveItemObject>();
    public const float TimeBetweenPack = 4;
    public string StringId = "Level_1";

    protected bool _canSendNextWave = true;
    public UnitPoolSpawner PoolSpawner;

    /// <summary>
    /// Starts at -1 in Awake, so the first NexWave makes it 0; broadcasts add 1 to give a 1-based
    /// wave number.
    /// </summary>
    [HideInInspector]
    public short waveIndex;
    private int index;
    private IEnumerator StartWaveCoroutine;
    private IEnumerator SpawnWaveCoroutine;
    /// <summary>
    /// Path coroutines of the current wave that are still spawning; each PathSpawn decrements it
    /// when done, and MainSpawn and OnWaveClear wait for zero.
    /// </summary>
    private int ActivePathsCount;
    /// <summary>
    /// Unit model names already announced, so "encyclopedia_new_unit" fires once per model for this
    /// manager.
    /// </summary>
    private List<string> encyclopedyaTmp=new List<string>();
    private string tmp = string.Empty;
    public List<WaveItem> CurrentLevelData = new List<WaveItem>();
    /// <summary>
    /// True when no wave follows the current one; e.g. with 5 waves and waveIndex 4, 5 &gt;= 5.
    /// </summary>
    private bool isLastWave { get { return waveIndex+1 >= CurrentLevelData.Count; } }
    protected virtual void Awake ()
    {
        // Needs a GameObject named "Camera" in the scene.
        MaintainRotation.cameraObj = GameObject.Find("Camera").transform;
        waveIndex = -1;
        Messenger.AddListener("game_start", GameStart);
        Messenger<short, bool>.AddListener("wave_is_clear", OnWaveClear);
        Messenger.AddListener("next_wave_send_by_user", SendNextWave);
    }
    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("game_start", GameStart);
        Messenger<short, bool>.RemoveListener("wave_is_clear", OnWaveClear);
        Messenger.RemoveListener("next_wave_send_by_user", SendNextWave);
    }
    protected virtual void GameStart()
    {
        
            // If no entry matches, CurrentLevelData keeps its inspector contents; a match copies
            // the list, but the WaveItem objects are shared with the asset.
            for (int i = 0; i < LevelsData.Count; i++)
            {
                if (LevelsData[i].StringId == DataHolder.Link.StringId)
                {
                    CurrentLevelData = new List<WaveItem>(LevelsData[i].WaveList);
                    break;
                }
            }
        
        Messenger<int>.Broadcast("number_of_waves", CurrentLevelData.Count, MessengerMode.DONT_REQUIRE_LISTENER);

        CanSendNextWave = true;
        // Finds the largest count of non-null units in any wave, since nulls are pauses, and
        // preloads 60% of it; e.g. 20 units preloads 12, and no waves gives (int)(-0.6) = 0.
        int maxUnitCount = -1;
        int tmp;
        foreach (var wave in CurrentLevelData)
        {
            tmp = 0;
            foreach (var data in wave.SpawnDatas)
            {
                foreach (var unit in data.Units)
                {
                    if (unit != null)
                    {
                        tmp++;
                    }
                }
            }

            if (tmp > maxUnitCount)
            {
                maxUnitCount = tmp;
            }
        }
        
        
        PoolSpawner.PreLoadUnits((int) (maxUnitCount * 0.6f));
        WaitForStartSpawn();
    }

    /// <summary>
    /// Every assignment broadcasts "force_avaleble_change" with the new flag and waveIndex + 1 as
    /// it stands at that moment.
    /// </summary>
    protected virtual bool CanSendNextWave
    {
        get
        { return _canSendNextWave;}
        set
        {
            _canSendNextWave = value;
            Messenger<bool, int>.Broadcast("force_avaleble_change", CanSendNextWave, waveIndex + 1, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
    public void SendNextWave()
    {
        // User requests are ignored while the game is paused at time scale 0.
        if (Time.timeScale > 0)
        {
            NexWave();
        } 
    }
    /// <summary>
    /// Starts the countdown only while another wave is allowed, replacing any countdown already
    /// running.
    /// </summary>
    private void WaitForStartSpawn()
    {
        if (CanSendNextWave == false)
        {
            return;
        }
        StopWaitCoroutine();
        StartCoroutine(StartWaveCoroutine = StartWave());
    }
    void StopWaitCoroutine()
    {
        if (StartWaveCoroutine != null)
        {
            StopCoroutine(StartWaveCoroutine);
        }
    }
    IEnumerator StartWave()
    {
        // Reads the next wave's delay; GoToNextWave clears CanSendNextWave after the last wave, so
        // this index stays in range.
        yield return new WaitForSeconds(CurrentLevelData[waveIndex+1].Time.TimeBeforeTheWave);
        NexWave();
    }
    /// <summary>
    /// The lock lets only one of the countdown and the user request start a given wave; a pending
    /// countdown is stopped.
    /// </summary>
    void NexWave()
    {
        if (CanSendNextWave == false)
        {
            return;
        }
        CanSendNextWave = false;
        waveIndex++;
        Messenger<int, bool>.Broadcast("new_wave_start", waveIndex + 1, isLastWave, MessengerMode.DONT_REQUIRE_LISTENER);
        StopWaitCoroutine();
        StartCoroutine(SpawnWaveCoroutine = MainSpawn(CurrentLevelData[waveIndex], waveIndex));
    }
    void StopSpawnCoroutine()
    {
        if (SpawnWaveCoroutine != null)
        {
            StopCoroutine(SpawnWaveCoroutine);
        }
    }


    IEnumerator MainSpawn(SpawnManager.WaveItem wave, short waveNum)
    {
        Messenger<string, float>.Broadcast("Play_sound", "Start_Game_2",0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
        ActivePathsCount = wave.SpawnDatas.Count;
        for (int i = 0; i < ActivePathsCount; i++)
        {
            StartCoroutine(PathSpawn(wave.SpawnDatas[i], waveNum));
        }
        // Polls once per frame until every path coroutine of this wave has finished.
        while (ActivePathsCount > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        Messenger<short, bool>.Broadcast("new_wave_complite", waveIndex, isLastWave, MessengerMode.DONT_REQUIRE_LISTENER);
        // After TimeToKillWave the next wave is scheduled even if units are still alive;
        // OnWaveClear may do it first.
        yield return new WaitForSeconds(wave.Time.TimeToKillWave);
        GoToNextWave();
    }

    IEnumerator PathSpawn(SpawnPointData data, short waveNum)
    {

        // Each spawn point waits its own Delay before its first unit.
        yield return new WaitForSeconds(data.Delay);
        for (int i = 0; i < data.Units.Count; i++)
        {
            if (data.Units[i] != null)
            {
                // Between two consecutive units the wait depends on both models; the first unit
                // and a unit right after a null get no extra wait.
                if (i > 0 && data.Units[i - 1] != null)
                {
                    yield return new WaitForSeconds(SpawnDelayHolder.GetUnitSpawnDelay(data.Units[i - 1].model, data.Units[i].model));
                }


                UnitBase unit = PoolSpawner.SpawnUnit(data.Units[i], waveNum, path[data.Path], path[data.Path].BasePath[0].position, 0);
                if (AIBalancer.Link != null) unit.gameObject.AddComponent<UnitDataGatherer>().Init(waveNum, (short)data.Path);
                
                tmp = data.Units[i].model.ToString();
                if (!encyclopedyaTmp.Contains(tmp))
                {
                    
                    Messenger<string>.Broadcast("encyclopedia_new_unit", tmp, MessengerMode.DONT_REQUIRE_LISTENER);
                    encyclopedyaTmp.Add(tmp);
                }

            }
            else
            {
                // A null entry is a pause between packs.
                yield return new WaitForSeconds(SpawnDelayHolder.BetweenSpawnsDelay);
            }
        }
        // Reached only when this path has spawned all its units.
        ActivePathsCount--;
    }



    protected virtual void GoToNextWave()
    {
        StopSpawnCoroutine();
        // E.g. with 5 waves and waveIndex 4, 5 > 5 is false, so the lock stays closed and no
        // countdown starts.
        CanSendNextWave = CurrentLevelData.Count > waveIndex + 1;
        WaitForStartSpawn();
    }

    protected virtual void OnWaveClear(short waveNum, bool allUnitsAreDead)
    {
        // Reacts only to a message for the current or a later wave, with every unit dead and all
        // paths finished spawning.
        if (waveNum >= waveIndex && allUnitsAreDead && ActivePathsCount <= 0)
        {
            GoToNextWave();
        }
    }

    [System.Serializable]
    public class WaveItem : System.ICloneable
    {
        public SpawnTimeItem Time;
        public List<SpawnPointData> SpawnDatas;

        /// <summary>
        /// Copies the timing and each spawn point; the Units lists are copied but the UnitStats
        /// objects are shared.
        /// </summary>
        public object Clone()
        {
            WaveItem result = new WaveItem();
            result.Time = (SpawnTimeItem) Time.Clone();
            result.SpawnDatas = new List<SpawnPointData>(SpawnDatas.Count);
            SpawnDatas.ForEach(x => result.SpawnDatas.Add((SpawnPointData)x.Clone()));
            return result;
        }

        /// <summary>
        /// Returns the first spawn point on that path, or appends a new one whose Units list is
        /// left null.
        /// </summary>
        public SpawnPointData GetSpawnDataByPath(short spawnId)
        {
            for (int i = 0; i < SpawnDatas.Count; i++)
            {
                if ((SpawnDatas[i].Path == spawnId))
                {
                    return SpawnDatas[i];
                }
            }
            SpawnPointData result = new SpawnPointData(spawnId);
            SpawnDatas.Add(result);
            return result;
        }

        /// <summary>
        /// Total Energy of all non-null units over every spawn point.
        /// </summary>
        internal float GetEnergy()
        {
            float result = 0;
            foreach (var sp in SpawnDatas)
            {
                result += sp.Getenergy();
            }
            return result;
        }
    }

    [System.Serializable]
    public class SpawnPointData : System.ICloneable
    {
        public int Path;
        public float Delay;
        public List<UnitStats> Units;

        public SpawnPointData()
        {
        }
        public SpawnPointData(short spawnId)
        {
            Path = spawnId;
        }
        public object Clone()
        {
            return new SpawnPointData() {Path = this.Path, Delay = this.Delay, Units = new List<UnitStats>(Units)};
        }

        internal float Getenergy()
        {
            float result = 0;
            foreach (var unit in Units)
            {
                if (unit != null)
                {
                    result += unit.Energy;
                }
            }
            return result;
        }
    }
    [System.Serializable]
    public class SpawnWaveItem
    {
        public bool WaitClick;
        public List<UnitStats> SpawnItems;
        public List<int> SpawnCount;
        public List<int> PreferPath;
        public int CountPacks;
        public float TimeBetweenSpawnUnit = 1f;
        public float TimeBeforeTheWave = 5f;
        public float TimeToKillWave = 5f;
        public float TimeBetweenPacksUnit = 1;
    }
    [System.Serializable]
    public class SpawnTimeItem : System.ICloneable
    {
        public SpawnTimeItem()
        {
            
        }
        public SpawnTimeItem(float timeBeforeTheWave, float timeToKillWave)
        {
            TimeBeforeTheWave = timeBeforeTheWave;
            TimeToKillWave = timeToKillWave;
        }
        /// <summary>
        /// Both delays default to 5 seconds.
        /// </summary>
        public float TimeBeforeTheWave = 5;
        public float TimeToKillWave = 5;
        public object Clone()
        {
            return new SpawnTimeItem() {TimeBeforeTheWave = this.TimeBeforeTheWave, TimeToKillWave = this.TimeToKillWave};
        }
    }
}
