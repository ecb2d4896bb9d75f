/*
 * A singleton MonoBehaviour that survives scene loads, plays a tower-defense level on its own and
 * retunes enemy spawn hit points between runs. Once activated, each Update initializes against the
 * loaded scene if needed, then picks a build, upgrade or door action by scoring candidates against
 * each path's gap between wave HP and tower damage, and spends energy on it when enough remains
 * beyond door reserves. Soul-loss and game-end messages feed per-spawn HP bounds in waveData1,
 * which drive the easier or harder spawn adjustments that rebuild unit lists from pack-count
 * combinations. Restart then stores the level in newBalance and reloads the scene, and the next
 * Init applies it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class AIBalancer : MonoBehaviour {
    /// <summary>
    /// Per-wave, per-spawn pack definitions (pack, Percentage share, Length, Hp) from which spawn
    /// unit lists are rebuilt.
    /// </summary>
    public StartingBalance startingBalance;

    /// <summary>
    /// MinWaveLength and MaxWaveLength bound the spawn duration of generated pack combinations;
    /// MaxError caps how far any pack's share of a combination may drift from its configured
    /// Percentage share.
    /// </summary>
    public float MinWaveLength, MaxWaveLength,
        MaxError;

    public TextAsset TowersData;
    /// <summary>
    /// Souls lost per wave number during the current run; Init recreates it on every scene.
    /// </summary>
    public Dictionary<short, short> BadInstances;

    /// <summary>
    /// Parent for built towers, found by name on first use.
    /// </summary>
    GameObject UnitsMap;
    /// <summary>
    /// IsActivated gates all Update work; IsInitialized is cleared on every scene load so the next
    /// Update runs Init against the new scene.
    /// </summary>
    public bool
        IsActivated = false,
        IsInitialized = false;

    /// <summary>
    /// The first instance to wake; later instances remove themselves in Awake.
    /// </summary>
    public static AIBalancer Link;
    /// <summary>
    /// While false, Update tries an action every frame instead of waiting for NextActionTime.
    /// </summary>
    public bool UnitsPresent = false;
    public TowerEvaluator LevelDamageData;
    public PathBlocker[] paths;
    public List<SimpleWatcher> pathsWatchers;

    /// <summary>
    /// Read live from the shared EnergyGenerator each time, never cached.
    /// </summary>
    private float Energy {
        get {
            return EnergyGenerator.Link.Energy;
        }
    }

    /// <summary>
    /// Only the first instance registers the scene-load handler and marks itself to persist; a
    /// later copy destroys its own component.
    /// </summary>
    private void Awake () {
        if (Link != null) {
            Destroy (this);
        } else {
            SceneManager.sceneLoaded += smh;
            Link = this;
            DontDestroyOnLoad (this);
        }
    }

    /// <summary>
    /// Any scene load, including the reload done by Restart, forces a fresh Init on the next
    /// Update.
    /// </summary>
    private void smh (Scene x, LoadSceneMode y) {
        IsInitialized = false;
    }

    private void OnDestroy () {
        if (Link != null) {
            Messenger<UnitBase, SoulAI>.RemoveListener ("SoulTaken", OnSoulPickedUp);
            Messenger<int, int>.RemoveListener ("end_game_event", OnGameResult);
            Messenger<short, bool>.RemoveListener ("wave_is_clear", WaveKilledOrPassed);
            SceneManager.sceneLoaded -= smh;
        }
    }
    /// <summary>
    /// Adds one to this wave's loss count and, once the count exceeds the wave's allowance, makes
    /// the blamed spawn easier and restarts. Calls are ignored after Restart sets isFinished, so
    /// within one run only the first overflow takes effect. Example: allowance 1 means the second
    /// lost soul triggers it.
    /// </summary>
    internal void SoulLostDueTo (short waveNum, short spawnId) {
        if (!isFinished) {
            short count;
            if (!BadInstances.TryGetValue (waveNum, out count)) {
                BadInstances.Add (waveNum, 1);
            } else {
                BadInstances[waveNum] = (short)(count + 1);
            }
            Debug.LogError ("Bad Count: " + BadInstances[waveNum] + " for wave " + waveNum);
            if (BadInstances[waveNum] > HowMuchSoulsCanLosePerWave[waveNum]) {
                Debug.LogError ("Wave " + waveNum + " is too dificult");

                SpawnTooDificult (waveNum, spawnId);
            }
        }
    }

    /// <summary>
    /// Per-scene setup. A SpawnManager must be in the scene. On the first run (newBalance still
    /// null) it builds the starting balance, the soul allowances and the message subscriptions,
    /// then saves the spawner into newBalance; on later runs it installs the saved balance instead.
    /// Door watchers, towers, drop areas and the damage table are rebuilt every time.
    /// </summary>
    public void Init () {
        isFinished = false;
        // Cleared so Update picks a fresh action for the new scene.
        NextAction = null;
        IsInitialized = true;
        BadInstances = new Dictionary<short, short> ();
        CurrentSpawner = FindObjectOfType<SpawnManager> ();
        Debug.LogError ("tring to find spawner " + (CurrentSpawner != null));

        // newBalance survives reloads, so this branch and its listener subscriptions run once, not
        // once per reload.
        if (newBalance == null) {
            FullCycle = 0;
            InitFirstTimeBalance ();
            HowMuchSoulsCanLosePerWave = new Dictionary<short, short> ();
            Messenger<UnitBase, SoulAI>.AddListener ("SoulTaken", OnSoulPickedUp);
            Messenger<int, int>.AddListener ("end_game_event", OnGameResult);
            Messenger<short, bool>.AddListener ("wave_is_clear", WaveKilledOrPassed);

            // Allowances alternate: even waves get 1, odd waves half the remaining lives capped at
            // 4. Example with 10 max souls and 4 waves: 1, 4, 1, 2, and the last is then
            // overwritten below.
            float WaveLives = DataHolder.Link.GetMaxSoul;
            for (short i = 0; i < CurrentSpawner.CurrentLevelData.Count; i++) {
                if (i % 2 == 1)//odd
                {
                    HowMuchSoulsCanLosePerWave.Add (i, (short)Mathf.Min (WaveLives * .5f, 4));
                } else {
                    HowMuchSoulsCanLosePerWave.Add (i, 1);
                }
                WaveLives -= HowMuchSoulsCanLosePerWave[i];
            }
            // The last wave's allowance becomes 20% of max souls, truncated to short: 10 souls
            // give 2.
            HowMuchSoulsCanLosePerWave[(short)(CurrentSpawner.CurrentLevelData.Count - 1)] = (short)(DataHolder.Link.GetMaxSoul * CriticalDistanceChange);
            newBalance = new WaveItemObject ();
            newBalance.Copy (CurrentSpawner);
        } else {
            ApplyBalance ();
            foreach (var x in pathsWatchers) {
                x.Clear ();
            }
        }

        LevelDamageData = GetComponent<TowerEvaluator> ();
        // Each door gets a trigger capsule (radius 5, height 20) with a watcher; index i in
        // pathsWatchers always matches paths[i].
        pathsWatchers = new List<SimpleWatcher> ();
        paths = FindObjectsOfType<PathBlocker> ();
        for (short i = 0; i < paths.Length; i++) {
            pathsWatchers.Add (paths[i].gameObject.AddComponent<SimpleWatcher> ());
            pathsWatchers[i].Side = 1;
            pathsWatchers[i].MyCollider = paths[i].gameObject.AddComponent<CapsuleCollider> ();
            (pathsWatchers[i].MyCollider as CapsuleCollider).radius = 5;
            (pathsWatchers[i].MyCollider as CapsuleCollider).height = 20;
            pathsWatchers[i].MyCollider.isTrigger = true;
            // Layer 2 is Unity's built-in Ignore Raycast layer.
            paths[i].gameObject.layer = 2;
            // The for-loop variable is shared across iterations, so a copy is captured; without it
            // every handler would report the final index.
            short closureI = i;
            pathsWatchers[i].UnitPassed += (x, y) => { DoorISAtRisk (x, y, closureI); };

        }
        LevelDamageData.LoadData (TowersData.text);
        AllTowers = new Dictionary<short, TowerBase> ();
        AllDrops = new Dictionary<short, DropArea> ();
        // Default drop zones are never offered to the AI; a repeated id would make Dictionary.Add
        // throw.
        foreach (var x in FindObjectsOfType<DropArea> ()) {
            if (x.IsDefaultDropZone) {
                continue;
            }
            AllDrops.Add (x.id, x);
        }

        // Built only once and kept across reloads, so the learned per-spawn HP bounds and reach
        // flags carry over between runs. Keyed by wave index, then by path.
        if (waveData1 == null) {
            waveData1 = new Dictionary<short, SortedList<short, SpawnData1>> ();
            for (short i = 0; i < CurrentSpawner.CurrentLevelData.Count; i++) {
                waveData1.Add (i, new SortedList<short, SpawnData1> ());
                foreach (var x in CurrentSpawner.CurrentLevelData[i].SpawnDatas) {
                    waveData1[i].Add ((short)x.Path, new SpawnData1 ((short)x.Path));
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each listed spawn's unit list from its base pack combination, matching
    /// startingBalance waves to level waves by index. A spawn with no combination within MaxError
    /// keeps its units. Wave timing is recomputed afterwards.
    /// </summary>
    private void InitFirstTimeBalance () {
        List<int> basePacksAmount;
        for (short waveNum = 0; waveNum < startingBalance.Waves.Count; waveNum++) {
            foreach (StartingBalance.SpawnBalance path in startingBalance.Waves[waveNum].Spawns) {
                basePacksAmount = GetBasicCombination (waveNum, path);
                if (basePacksAmount == null) {
                    continue;
                }
                ApplyCombinationToCurrentPacks (basePacksAmount, CurrentSpawner.CurrentLevelData[waveNum].GetSpawnDataByPath ((short)path.SpawnId), path.Packs);
            }
            SetWaveTime (waveNum);
        }

    }

    /// <summary>
    /// Takes the longest spawn duration in the wave: delays between consecutive units plus the
    /// spawn's own Delay. Nulls mark pack boundaries. Example [A,B,null,C]: A→B adds their pair
    /// delay, B→null adds one BetweenSpawnsDelay, null→C adds nothing. The kill time gets 10 extra
    /// seconds.
    /// </summary>
    private void SetWaveTime (short waveNum) {
        float timeToKillWave = 0,
            spawnerTimeToKill = 0;
        foreach (var item in CurrentSpawner.CurrentLevelData[waveNum].SpawnDatas) {
            spawnerTimeToKill = 0;
            for (int i = 1; i < item.Units.Count; i++) {
                if (item.Units[i] != null && item.Units[i - 1] != null)
                    spawnerTimeToKill += SpawnDelayHolder.GetUnitSpawnDelay (item.Units[i - 1].model, item.Units[i].model);
                else if (item.Units[i - 1] != null) {
                    spawnerTimeToKill += SpawnDelayHolder.BetweenSpawnsDelay;
                }
            }
            spawnerTimeToKill += item.Delay;
            if (spawnerTimeToKill > timeToKillWave) {
                timeToKillWave = spawnerTimeToKill;
            }
        }
        if (waveNum == 0) {
            CurrentSpawner.CurrentLevelData[waveNum].Time.TimeBeforeTheWave = TimeBeforeFirstWave;
        } else {
            CurrentSpawner.CurrentLevelData[waveNum].Time.TimeBeforeTheWave = TimeBeforeWave;

        }
        CurrentSpawner.CurrentLevelData[waveNum].Time.TimeToKillWave = timeToKillWave + 10;
    }

    /// <summary>
    /// When an enemy enters a door's trigger and that door is ready (RemainingTime 0), the pending
    /// Choice object is changed in place into a UseDoor action for this door at its current cost,
    /// unless it already is one.
    /// </summary>
    private void DoorISAtRisk (IBaseControl arg1, bool enemyEntered, short num) {
        if (enemyEntered && paths[num].RemainingTime == 0) {
            if (NextAction.actionType != ActionType.UseDoor || NextAction.DropId != num) {
                NextAction.actionType = ActionType.UseDoor;
                NextAction.DropId = num;
                NextAction.Cost = paths[num].GetCost ();
            }
        }
    }

    /// <summary>
    /// Instantiates the combo prefab at the area, parents it under UnitsMap and gives it a
    /// Prototype with the combo basis, the strategy's upgrades and five mode slots, of which the
    /// first combo.Modules.Count get level-1 modules. Registering by area id means a second build
    /// on the same area throws from Add.
    /// </summary>
    public void BuildTower (short areaId, TowerType type) {
        Debug.Log (String.Format ("Building Tower {0} on Area {1}", type, areaId));
        DropArea Area = AllDrops[areaId];
        Combo combo = ComboResolver.GetCombo (type);
        if (combo == null) {
            Debug.LogError ("Failed to build tower for " + type);
            return;
        }
        TowerBase tower = Instantiate (combo.Prefab, Area.transform.position, Area.transform.rotation).GetComponent<TowerBase> ();
        if (UnitsMap == null) {
            UnitsMap = GameObject.Find ("UnitsMap");
        }

        tower.transform.SetParent (UnitsMap.transform);

        Prototype proto = tower.gameObject.AddComponent<Prototype> ();
        proto.MyBasis = combo.TowerBasis;
        proto.MyModes = new ModulePrototypeInterLayer[5];

        proto.MyUpgrades = new List<Upgrade> ();
        proto.MyUpgradeTypes = new List<UpgradeType> ();
        foreach (var x in CurrentStrategy.Upgrades) {
            proto.MyUpgrades.Add (x.upgrade);
            proto.MyUpgradeTypes.Add (x.type);
        }

        for (int i = 0; i < 5; i++) {

            proto.MyModes[i] = new ModulePrototypeInterLayer ();
        }
        int modsNum = 0;
        for (int i = 0; i < combo.Modules.Count; i++) {
            proto.MyModes[i].module = ScriptableObjectDatabase.GetModuleS (combo.Modules[i].SpriteName, 1);
            proto.MyModes[i].IsModStable = true;
            tower.choosenMods.Add (i);
        }
        proto.MyElement = ScriptableObjectDatabase.GetElementS (ElementType.None);
        tower.Init (proto, Area, true);
        tower.MyTowerType = type;
        tower.gameObject.SetActive (true);
        AllTowers.Add (areaId, tower);
    }

    /// <summary>
    /// The area must already hold a tower in AllTowers.
    /// </summary>
    public void UpgradeTower (short areaId) {
        Debug.Log (String.Format ("Upgrading Tower {0} placed on Area {1}", AllTowers[areaId].MyTowerType, areaId));
        AllTowers[areaId].LevelUp ();
    }

    /// <summary>
    /// Actions are tried only when NextActionTime has passed or no units are present. Doors with
    /// under 20 seconds left reserve their cost unless the action is itself a door. Example: energy
    /// 50, action cost 30, two such doors at 15 each: 30 + 30 &gt; 50, so it waits; as a door
    /// action the reserve is 0 and it runs.
    /// </summary>
    void Update () {
        if (IsActivated && !IsInitialized) {
            Init ();
        }
        if (IsActivated) {
            if (NextActionTime < Time.time || !UnitsPresent) {
                // Moved forward before the energy check, so a failed attempt waits a full interval
                // while units are present.
                NextActionTime = Time.time + TimeBetweenActions;
                if (NextAction == null) {
                    PickAction ();
                }
                if (NextAction == null) {
                    return;
                }
                ReservedEnergy = 0;
                foreach (var x in paths) {
                    if (x.RemainingTime < 20) {
                        ReservedEnergy += x.GetCost ();
                    }
                }
                if (NextAction.actionType == ActionType.UseDoor) {
                    ReservedEnergy = 0;
                }
                // On success the next action is picked at once; otherwise NextAction is kept and
                // retried.
                if (NextAction.Cost + ReservedEnergy <= Energy) {
                    EnergyGenerator.Link.SpendEnergy (NextAction.Cost);
                    ExecuteAction ();
                    PickAction ();
                }
            }
            if (!UnitsPresent && NextAction.Cost > Energy) {
            }
        }
    }
    /// <summary>
    /// Lower and upper clamp for the HP scale factor in RebalanceUniquePacks.
    /// </summary>
    public float MinChange, MaxChange;
    [NonSerialized]
    public Strategy CurrentStrategy;
    public Strategy[] Strategies;
    /// <summary>
    /// Pending action; null after PickAction finds no candidates.
    /// </summary>
    public Choice NextAction;
    public float TimeBetweenActions;
    public float NextActionTime;
    private float ReservedEnergy;

    /// <summary>
    /// Both keyed by drop area id; an area with a tower is offered only upgrades, an empty one only
    /// builds.
    /// </summary>
    Dictionary<short, DropArea> AllDrops;
    Dictionary<short, TowerBase> AllTowers;
    /// <summary>
    /// UseSkill does nothing here.
    /// </summary>
    public void ExecuteAction () {
        switch (NextAction.actionType) {
            case ActionType.BuildTower:

                BuildTower (NextAction.DropId, NextAction.towerType);

                break;
            case ActionType.UpgradeTower:
                UpgradeTower (NextAction.DropId);
                break;
            case ActionType.UseDoor:
                Debug.LogWarning ("Closing Door");
                paths[NextAction.DropId].Close ();
                break;
            case ActionType.UseSkill:

                break;
        }
    }

    Dictionary<short, SortedList<short, SpawnData1>> waveData1;
    public SpawnManager CurrentSpawner;
    /// <summary>
    /// Level wave data kept across reloads: Restart writes the current level into it and Init
    /// installs it.
    /// </summary>
    public WaveItemObject newBalance;

    /// <summary>
    /// Builds each strategy-selected wave's per-path shortfall profile (wave HP minus current tower
    /// damage, shifted, then normalized), scores every build and upgrade candidate per wave against
    /// it, and keeps the best FinalEffectiveness in NextAction.
    /// </summary>
    public void PickAction () {

        short waveIndex = CurrentSpawner.waveIndex;
        waveIndex = (short)Mathf.Max (0, waveIndex);
        List<short> waveNums = CurrentStrategy.GetWaveNums (waveIndex, (short)CurrentSpawner.CurrentLevelData.Count);

        float[] hpDiffs, minDiff;
        SortedList<short, float[]> waveDamageDiffs = new SortedList<short, float[]> ();
        foreach (var index in waveNums) {

            hpDiffs = Diff (GetWaveHp (index), LevelDamageData.data.GetWaveDamage (AllTowers, index, (short)CurrentSpawner.path.Count));
            // The minimum is taken before the loop, so every path shifts by the same amount.
            // Example: [-2,4,6] with minimum -2 becomes [-4,2,4], then normalized by 4 to
            // [-1,0.5,1].
            float minDiffValue = Mathf.Min (hpDiffs);
            for (int i = 0; i < hpDiffs.Length; i++) {
                hpDiffs[i] += minDiffValue;

                if (float.IsNaN (hpDiffs[i])) {
                    Debug.LogError ("problem in damage diffs");
                }
            }
            Normalize (hpDiffs);
            waveDamageDiffs.Add (index, hpDiffs);
        }

        List<Choice> Choices = new List<Choice> ();
        TowerType type;
        int level;
        Basis basis;
        List<TowerType> availálbeTypes = CurrentStrategy.GetAvailiableTowerTypes (AllTowers);
        int maxLevel = CurrentStrategy.GetMaxLevel (AllTowers);
        foreach (var dropZone in AllDrops.Keys) {

            if (AllTowers.ContainsKey (dropZone)) {
                // Upgrades are offered only once at least MinTowersCount towers stand and the
                // tower is below the strategy's max level.
                if (AllTowers.Count >= CurrentStrategy.MinTowersCount && AllTowers[dropZone].Level < maxLevel) {
                    type = AllTowers[dropZone].MyTowerType;
                    level = AllTowers[dropZone].Level;
                    basis = ComboResolver.GetCombo (type).TowerBasis;
                    // BaseTotalCost[k] acts as the total cost at level k+1, so the step from level
                    // L costs BaseTotalCost[L] - BaseTotalCost[L-1], which needs L ≥ 1. Example
                    // L=2: BaseTotalCost[2] - BaseTotalCost[1].
                    Choices.Add (new Choice (dropZone, ActionType.UpgradeTower, type,
                        basis.GetDamage (level + 1) - basis.GetDamage (level),
                        basis.BaseTotalCost[level] - basis.BaseTotalCost[level - 1]));

                }
            } else {
                foreach (var towerType in availálbeTypes) {
                    basis = ComboResolver.GetCombo (towerType).TowerBasis;
                    // A new tower is priced at BaseTotalCost[0] and credited with its level-1
                    // damage.
                    Choices.Add (new Choice (dropZone, ActionType.BuildTower, towerType, basis.GetDamage (1), basis.BaseTotalCost[0]));

                }
            }
        }
        SortedList<short, float> maxEffectives = new SortedList<short, float> ();
        foreach (var Choice in Choices) {//choose the best damage diff match

            foreach (var waveNum in waveNums) {
                // Choices are rebuilt on every call, so each gets exactly one Effectiveness entry
                // per wave; a second Add for the same wave would throw. maxEffectives keeps the
                // best score per wave across all choices.
                Choice.Effectiveness.Add (waveNum, Choice.getEffectivness (
                        LevelDamageData.data.GetDamages (waveNum, Choice.towerType, Choice.DropId, Choice.DmgDiff, (short)CurrentSpawner.path.Count),
                        waveDamageDiffs[waveNum]));
                if (!maxEffectives.ContainsKey (waveNum)) {
                    maxEffectives.Add (waveNum, Choice.Effectiveness[waveNum]);
                } else {
                    maxEffectives[waveNum] = Mathf.Max (maxEffectives[waveNum], Choice.Effectiveness[waveNum]);
                }
            }
        }
        foreach (var x in Choices) {
            // The strategy gets each choice together with the per-wave maxima before the best
            // FinalEffectiveness is taken.
            CurrentStrategy.CalculateFinalEffectiveness (x, maxEffectives, waveIndex, (short)CurrentSpawner.CurrentLevelData.Count);
        }
        NextAction = PickBestchoice (Choices);
    }

    /// <summary>
    /// Takes the first choice with the highest FinalEffectiveness. An empty list gives null.
    /// </summary>
    Choice PickBestchoice (List<Choice> choices) {
        if (choices.Count == 0) {
            return null;
        }
        Choice best = choices[0];
        foreach (var item in choices) {
            if (item.FinalEffectiveness > best.FinalEffectiveness) {
                best = item;
            }
        }
        return best;
    }

    /// <summary>
    /// Divides in place by the largest element. Example [2,4] becomes [0.5,1].
    /// </summary>
    public void Normalize (float[] arr) {
        float max = Mathf.Max (arr);
        for (int i = 0; i < arr.Length; i++) {
            arr[i] /= max;
        }
    }

    /// <summary>
    /// Result length follows a, so b must be at least as long.
    /// </summary>
    public float[] Diff (float[] a, float[] b) //a - b
    {
        float[] result = new float[a.Length];
        for (int i = 0; i < a.Length; i++) {
            result[i] = a[i] - b[i];
        }
        return result;
    }

    /// <summary>
    /// One slot per path; a path with no spawn stays 0, and a later spawn on the same path replaces
    /// an earlier one.
    /// </summary>
    public float[] GetWaveHp (short waveNum) {
        float[] result = new float[CurrentSpawner.path.Count];

        foreach (var item in CurrentSpawner.CurrentLevelData[waveNum].SpawnDatas) {
            result[item.Path] = GetSpawnHp (item);
        }
        return result;
    }

    /// <summary>
    /// Null entries are pack separators and are skipped; an empty list gives 0.
    /// </summary>
    public float GetSpawnHp (SpawnManager.SpawnPointData data) {
        float FullHp = 0;
        foreach (var unit in data.Units) {
            if (unit == null)
                continue;
            FullHp += unit.MaxHp;
        }
        return FullHp;
    }

    /// <summary>
    /// Records the unit's remaining path distance at pickup; the coroutine compares it one frame
    /// later.
    /// </summary>
    public void OnSoulPickedUp (UnitBase unitBase, SoulAI soulAI) {

        float distance = unitBase.GetComponent<Movement> ().Path.GetRemainingDistance (unitBase.transform.position, unitBase.IsExitMove);
        StartCoroutine (DistanceChangeCheck (distance, unitBase, soulAI.MainCulpritWave, soulAI.MainCulpritSpawnId, soulAI));
    }

    /// <summary>
    /// After the frame ends, a relative change in remaining distance above CriticalDistanceChange
    /// marks the unit's UnitDataGatherer as SoulAtFault. Example: 100 before and 70 after gives 0.3
    /// &gt; 0.2, so it is flagged.
    /// </summary>
    private IEnumerator DistanceChangeCheck (float distance, UnitBase unitBase, short waveNum, short spawnId, SoulAI soul) {
        yield return new WaitForEndOfFrame ();
        bool test = unitBase.GetComponent<UnitDataGatherer> () == null;
        float dist2 = unitBase.GetComponent<Movement> ().Path.GetRemainingDistance (unitBase.transform.position, unitBase.IsExitMove);

        if (Mathf.Abs ((distance - dist2) / distance) > CriticalDistanceChange) {
            if (unitBase.GetComponent<UnitDataGatherer> () != null) {
                unitBase.GetComponent<UnitDataGatherer> ().SoulAtFault = true;
            } else if (test) {
                Debug.LogError ("WTF");
            }
        }
    }
    /// <summary>
    /// SpawnDiversity bounds the HP ratio between spawns of one wave in the adjust methods;
    /// PacksInSpawnerDiversity is handed to PackResolver.
    /// </summary>
    public float UnitsInPackDiversity, PacksInSpawnerDiversity;
    public float SpawnDiversity;
    /// <summary>
    /// Used both as the relative distance threshold and as the last wave's soul-allowance fraction.
    /// </summary>
    const float CriticalDistanceChange = .2f;

    public void SpawnTooDificult (short waveNum, short spawnId) {
        SpawnManager.SpawnPointData strongestSpawn = CurrentSpawner.CurrentLevelData[waveNum].GetSpawnDataByPath (spawnId);
        // The spawn's current HP becomes its learned ceiling, which pulls its DesiredHp down
        // before the easier pass runs.
        waveData1[waveNum][spawnId].MaxHp = GetSpawnHp (strongestSpawn);
        AdjustDesiredSpawnHpEasier (waveNum, strongestSpawn);
        Restart ();

    }
    /// <summary>
    /// Upper bound on the cumulative fraction the retry loops in AdjustDesiredSpawnHpEasier will
    /// take off, in 5% steps.
    /// </summary>
    public float MaxCreepDownDecrease;
    /// <summary>
    /// Listed spawns aim at their learned DesiredHp, the others at their current HP. Every target
    /// is capped at the smallest target times SpawnDiversity, so unlisted spawns can be lowered
    /// too. Example: SpawnDiversity 2, listed target 100 and another spawn at 300 give a cap of
    /// 200, so the other spawn is brought down to 200.
    /// </summary>
    private void AdjustDesiredSpawnHpEasier (short waveNum, params SpawnManager.SpawnPointData[] spawns) {
        var wave = CurrentSpawner.CurrentLevelData[waveNum];
        float maxDesiredHp = float.MaxValue, desiredHp;
        // Despite its name, maxDesiredHp ends as the smallest target in the wave.
        foreach (var spawn in wave.SpawnDatas) {
            if (Array.Exists (spawns, x => x == spawn)) {
                desiredHp = waveData1[waveNum][(short)spawn.Path].DesiredHp;
            } else {
                desiredHp = GetSpawnHp (spawn);
            }
            maxDesiredHp = Mathf.Min (maxDesiredHp, desiredHp);
        }
        foreach (var spawn in wave.SpawnDatas) {
            if (Array.Exists (spawns, x => x == spawn)) {
                desiredHp = waveData1[waveNum][(short)spawn.Path].DesiredHp;
            } else {
                desiredHp = GetSpawnHp (spawn);
            }
            if (desiredHp > maxDesiredHp * SpawnDiversity) {
                Debug.LogError ("Keeping Spawns in reasonable borders");
            }
            if (desiredHp < 10) {
                Debug.LogError ("Hp after adjustement <10");
            }
            desiredHp = Mathf.Min (desiredHp, maxDesiredHp * SpawnDiversity);
            Debug.LogError ("Making Spawn Easier");
            // When the target is within 5% of current HP, only listed spawns change: the request
            // drops by 5%, 10% and so on until HP moves by at least 1 or MaxCreepDownDecrease is
            // reached.
            if (Mathf.Abs (desiredHp - GetSpawnHp (spawn)) / GetSpawnHp (spawn) < .05f) {
                if (Array.Exists (spawns, x => x == spawn)) {
                    float maxChange = .05f;
                    float initialHp = GetSpawnHp (spawn);
                    Debug.LogError ($"initialHp{initialHp}   GetSpawnHp(spawn){GetSpawnHp( spawn)}");
                    while (maxChange < MaxCreepDownDecrease && Mathf.Abs( initialHp-GetSpawnHp (spawn)) < 1) {
                        Debug.LogError ("MakingCreepingEasier");
                        AdjustSpawn (waveNum, spawn, GetSpawnHp (spawn) * (1 - maxChange));
                        maxChange += .05f;
                    }

                } else
                    continue;
            } else if (desiredHp != GetSpawnHp (spawn)) {
                float currentHp;
                float change = 0;
                // Requests the target, then the target less 5%, 10% and so on, until the spawn's
                // HP actually changes or the cumulative step reaches MaxCreepDownDecrease.
                do {
                    Debug.LogError ("MakingCreepingEasier v2");
                    currentHp = GetSpawnHp (spawn);

                    AdjustSpawn (waveNum, spawn, desiredHp * (1 - change));

                    change += .05f;
                } while (change < MaxCreepDownDecrease && currentHp == GetSpawnHp (spawn));
            }

        }
    }

    /// <summary>
    /// Listed spawns aim at their learned DesiredHp, the others at their current HP. Each target is
    /// raised to at least the largest target divided by SpawnDiversity. Example: SpawnDiversity 2
    /// and targets 400 and 150 lift the second to 200. Spawns whose target is within 5% of current
    /// HP are left alone; each of the others gets one adjustment.
    /// </summary>
    private void AdjustDesiredSpawnHpHarder (short waveNum, params SpawnManager.SpawnPointData[] spawns) {
        var wave = CurrentSpawner.CurrentLevelData[waveNum];
        float maxDesiredHp = float.MinValue, desiredHp;
        foreach (var spawn in wave.SpawnDatas) {
            if (Array.Exists (spawns, x => x == spawn)) {
                desiredHp = waveData1[waveNum][(short)spawn.Path].DesiredHp;
            } else {
                desiredHp = GetSpawnHp (spawn);
            }
            maxDesiredHp = Mathf.Max (maxDesiredHp, desiredHp);
        }
        foreach (var spawn in wave.SpawnDatas) {
            if (Array.Exists (spawns, x => x == spawn)) {
                desiredHp = waveData1[waveNum][(short)spawn.Path].DesiredHp;
            } else {
                desiredHp = GetSpawnHp (spawn);
            }
            desiredHp = Mathf.Max (desiredHp, maxDesiredHp / SpawnDiversity);
            if (Mathf.Abs (desiredHp - GetSpawnHp (spawn)) / GetSpawnHp (spawn) < .05d)
                continue;
            AdjustSpawn (waveNum, spawn, desiredHp);
        }
    }

    /// <summary>
    /// First tries to hit the target by choosing new pack counts. If no combination rates above
    /// 0.5, PackResolver picks packs for the base combination aiming at the target, and pack counts
    /// are tried once more; that second result is not checked.
    /// </summary>
    private void AdjustSpawn (short waveNum, SpawnManager.SpawnPointData spawn, float hpAfterAdjustement) {
        Debug.LogWarning ("Adjust Start for Wave " + waveNum);
        if (AdjustBalanceWithLength (spawn, hpAfterAdjustement, startingBalance.GetSpawn (waveNum, (short)spawn.Path), waveNum)) {
            return;
        }
        float currentHpPrePackRebalance = GetSpawnHp (spawn);
        Debug.LogWarning ("Failed to Adjust With Length" + waveNum);
        List<int> CombinationBase = GetBasicCombination (waveNum, startingBalance.GetSpawn (waveNum, (short)spawn.Path));
        PackResolver.Link.PickBestPacks (startingBalance.GetSpawn (waveNum, (short)spawn.Path).Packs, CombinationBase, hpAfterAdjustement, PacksInSpawnerDiversity);
        AdjustBalanceWithLength (spawn, hpAfterAdjustement, startingBalance.GetSpawn (waveNum, (short)spawn.Path), waveNum);
    }






    /// <summary>
    /// Enumerates combinations up to the midpoint of the wave length bounds, drops any whose
    /// largest pack-share deviation exceeds MaxError, and keeps the one with the longest total time
    /// (held in currentError). Returns null when none pass. Example: packs of length 5 and 3 with
    /// equal shares, delay 1, counts [2,2] give time (10+1) + (6+1) = 18 and deviation 0.
    /// </summary>
    private List<int> GetBasicCombination (short waveNum, StartingBalance.SpawnBalance spawnInitialData) {
        List<List<int>> Combinations = new List<List<int>> ();
        GetAllPossibleCombinations (spawnInitialData.Packs, ref Combinations, (MaxWaveLength + MinWaveLength) / 2);
        List<int> result = null;
        float currentError = float.MinValue;
        float time = 0;
        foreach (var c in Combinations) {
            time = 0;
            int packCount = 0;
            for (int i = 0; i < c.Count; i++) {
                packCount += c[i];
            }
            float ErrorWithPercentage = 0;
            float sum = 0;
            foreach (var x in spawnInitialData.Packs) {
                sum += x.Percentage;
            }
            float amountInTheWave;
            for (int i = 0; i < spawnInitialData.Packs.Count; i++) {

                if (i < c.Count) {
                    amountInTheWave = c[i];
                } else
                    amountInTheWave = 0;
                // Each pack type adds count × Length plus one delay between its copies.
                time += amountInTheWave * spawnInitialData.Packs[i].Pack.Length;
                time += (amountInTheWave - 1) * SpawnDelayHolder.BetweenSpawnsDelay;
                ErrorWithPercentage = Mathf.Max (ErrorWithPercentage, Mathf.Abs ((amountInTheWave / packCount) - (spawnInitialData.Packs[i].Percentage / sum)));
            }
            if (ErrorWithPercentage > MaxError)
                continue;
            if (time > currentError) {
                currentError = time;
                result = c;
            }
        }
        return result;
    }

    /// <summary>
    /// Works on the WaveData model. The first spawn decides the direction. Going up, each spawn
    /// aims at max(DesiredHp, strongest/SpawnDiversity) and is skipped if the rise is under 5%.
    /// Going down, it aims at min(DesiredHp, weakest × SpawnDiversity). Pack HP is scaled, the
    /// remaining spawns are pulled into range, and the result is written into newBalance.
    /// </summary>
    private void AdjustBalance (short waveNum, WaveData wave, params SpawnData[] spawns) {

       
        bool callUp = spawns[0].DesiredHp > spawns[0].FullHp;
        List<SpawnData> balancedSpawns = new List<SpawnData> ();
        float diff;

        if (callUp) {

            float max = float.MinValue;
            for (int i = 0; i < wave.Spawns.Count; i++) {
                if (Array.Exists (spawns, x => x == wave.Spawns[i])) {
                    max = Mathf.Max (max, wave.Spawns[i].DesiredHp);
                } else {
                    max = Mathf.Max (max, wave.Spawns[i].FullHp);
                }
            }

            foreach (var spawn in spawns) {
                diff = Mathf.Max (spawn.DesiredHp, max / SpawnDiversity);
                if (diff > spawn.FullHp && (diff - spawn.FullHp) / spawn.FullHp < .05) {
                    continue;
                }
                RebalanceUniquePacks (spawn.UniquePacks, diff / spawn.FullHp);
                balancedSpawns.Add (spawn);
            }
        } else {

            float min = float.MaxValue;
            for (int i = 0; i < wave.Spawns.Count; i++) {
                if (Array.Exists (spawns, x => x == wave.Spawns[i])) {
                    min = Mathf.Min (min, wave.Spawns[i].DesiredHp);
                } else {
                    min = Mathf.Min (min, wave.Spawns[i].FullHp);
                }
            }

            foreach (var spawn in spawns) {
                diff = Mathf.Min (spawn.DesiredHp, min * SpawnDiversity);
                RebalanceUniquePacks (spawn.UniquePacks, diff / spawn.FullHp);
                balancedSpawns.Add (spawn);
            }

        }

        if (balancedSpawns.Count == 0) {
            Debug.LogError ("Evaluation Finished");
        }
        AdjustSpawns (balancedSpawns, wave.Spawns);
        RememberWaveBalance (wave);
    }

    /// <summary>
    /// Rates every combination up to MaxWaveLength and applies the best only above 0.5, meaning its
    /// HP lands closer to the target than half the current-to-target gap. Example: current 100,
    /// target 200: HP 180 rates 0.8 and is applied; HP 140 rates 0.4 and is rejected.
    /// </summary>
    private bool AdjustBalanceWithLength (SpawnManager.SpawnPointData spawn, float desiredHp, StartingBalance.SpawnBalance spawnInitialData, short waveNum) {
        List<List<int>> combinations = new List<List<int>> ();
        GetAllPossibleCombinations (spawnInitialData.Packs, ref combinations, MaxWaveLength);
        float rating;
        List<int> best = null;
        float maxRating = float.MinValue;
        foreach (var combination in combinations) {
            rating = EvaluateCombination (spawnInitialData.Packs, combination, desiredHp, GetSpawnHp (spawn));
            if (rating > maxRating) {
                maxRating = rating;
                best = combination;
            }
        }
        if (maxRating <= .5f)
            return false;
        Debug.LogError ("Best Rating: " + maxRating);
        ApplyCombinationToCurrentPacks (best, spawn, spawnInitialData.Packs);
        SetWaveTime (waveNum);
        return true;
    }

    /// <summary>
    /// Replaces the unit list, dealing packs round-robin: each pass adds one pack of every type
    /// with count left. Example counts [2,1] give A, B, A. Combination positions map to basePacks
    /// by index.
    /// </summary>
    private void ApplyCombinationToCurrentPacks (List<int> combination, SpawnManager.SpawnPointData spawn, List<StartingBalance.PackShare> basePacks) {
        int min = 0;
        foreach (var x in combination) {
            min += x;
        }
        short currentPack = 0;
        spawn.Units = new List<UnitStats> ();
        var newComb = new List<int> (combination);
        while (min > 0) {
            if (newComb[currentPack] != 0) {
                AddPack (spawn, basePacks[currentPack]);
                newComb[currentPack]--;
                min--;
            }
            currentPack++;
            if (currentPack >= combination.Count) {
                currentPack = 0;
            }
        }

    }
    private void AddPack (SpawnManager.SpawnPointData spawn, StartingBalance.PackShare packShare) {
        // A null goes between packs but not before the first; GetSpawnHp, SetWaveTime and
        // WaveData.Init read these nulls as pack boundaries.
        if (spawn.Units.Count != 0) {
            spawn.Units.Add (null);
        }
        foreach (var item in packShare.Pack.Units) {
            spawn.Units.Add (item);
        }
    }

    /// <summary>
    /// Same round-robin order, but each new PackData copies the units of the unique pack matching
    /// the base pack's type, and pack ids count up from 0; spawn.Packs must not already hold those
    /// keys, or SortedList.Add throws.
    /// </summary>
    private void ApplyCombinationToCurrentPacks (List<int> combination, SpawnData spawn, List<StartingBalance.PackShare> basePacks) {
        int min = 0;
        foreach (var x in combination) {
            min += x;
        }
        short currentPack = 0, newPackIndex = 0;
        var newComb = new List<int> (combination);
        while (min > 0) {
            if (newComb[currentPack] != 0) {
                var pack = spawn.UniquePacks.Find (x => PackResolver.Link.IsSameType (x.units, basePacks[currentPack].Pack.Units));
                spawn.Packs.Add (newPackIndex, new PackData (pack, spawn.SpawnId, newPackIndex));
                newPackIndex++;
                newComb[currentPack]--;
                min--;
            }
            currentPack++;
            if (currentPack >= combination.Count) {
                currentPack = 0;
            }
        }
    }

    /// <returns> -1 - invalid (too numy packs, too long or too short, destructive oposite of desired) 
    /// 0...1 - ghe closer the better  
    /// </returns>
    private float EvaluateCombination (List<StartingBalance.PackShare> packs, List<int> combination, float desiredHp, float currentHp) {
        // MRea is the combination's total HP.
        int packCount = 0;
        float MRea = 0;
        for (int i = 0; i < combination.Count; i++) {
            packCount += combination[i];
            MRea += packs[i].Pack.Hp * combination[i];
        }
        // The combination's HP must lie between current HP (exclusive) and the target (inclusive),
        // in either direction; overshooting the target or moving away from it rejects.
        if ((MRea > currentHp && MRea > desiredHp) || (MRea < currentHp && MRea < desiredHp) || MRea == currentHp) {
            return -1;
        }
        float result = 0;
        float error;
        float sum = 0;
        foreach (var x in packs) {
            sum += x.Percentage;
        }
        float amountInTheWave;
        for (int i = 0; i < packs.Count; i++) {

            if (i < combination.Count) {
                amountInTheWave = combination[i];
            } else
                amountInTheWave = 0;
            error = amountInTheWave / packCount;
            error = Mathf.Abs (error - (packs[i].Percentage / sum));
            // Any single pack type whose share misses its Percentage share by more than MaxError
            // rejects the whole combination.
            if (error > MaxError) {
                return -1;
            }
            result += error;
        }
        // Also rejects when the deviations summed over all pack types exceed 0.3.
        if (result > .3f) {
            return -1;
        }
        // Relative distance from the target over the current-to-target gap; after the checks above
        // it lies in [0,1), so the result lies in (0,1].
        float diff = Mathf.Abs ((desiredHp - MRea) / (desiredHp - currentHp));
        Debug.LogError ($"HpError with sign: {(desiredHp - MRea) / (desiredHp - currentHp)}   desiredHp: {desiredHp}   currentHp: {currentHp}   HP: {MRea}");
        return 1 - diff;
    }

    /// <summary>
    /// Recursive: the pack at position baseCombination.Count tries counts 1, 2, … while its length
    /// fits in RemainingLength, records each prefix at least MinWaveLength long, and recurses into
    /// the next pack with one delay also subtracted. A pack count is never 0, so later packs appear
    /// only after earlier ones. Example: remaining 20, length 5, delay 1: lengths 5, 11, 17 fit,
    /// and 23 stops.
    /// </summary>
    private void GetAllPossibleCombinations (List<StartingBalance.PackShare> StartingPacks, ref List<List<int>> result, float RemainingLength, List<int> baseCombination = null) {
        if (baseCombination == null) {
            baseCombination = new List<int> ();
        }
        int counter = baseCombination.Count;
        List<int> newComb;
        float length = StartingPacks[counter].Pack.Length;
        int packAmount = 1;
        while (RemainingLength - length > 0) {
            newComb = new List<int> (baseCombination);
            newComb.Add (packAmount);
            if (ComboLength (newComb, StartingPacks) >= MinWaveLength) {
                result.Add (newComb);
            }
            if (counter + 1 < StartingPacks.Count) {
                GetAllPossibleCombinations (StartingPacks, ref result, RemainingLength - length - SpawnDelayHolder.BetweenSpawnsDelay, newComb);
            }
            packAmount++;
            length = StartingPacks[counter].Pack.Length * packAmount + (packAmount - 1) * SpawnDelayHolder.BetweenSpawnsDelay;
        }

    }

    /// <summary>
    /// Example: counts [2,1], lengths 5 and 3, delay 1: 10 + 3 + 1 × 2 = 15.
    /// </summary>
    private float ComboLength (List<int> combination, List<StartingBalance.PackShare> startingPacks) {
        float result = 0;
        int totalPackAmount = 0;
        for (int i = 0; i < combination.Count; i++) {
            totalPackAmount += combination[i];
            result += startingPacks[i].Pack.Length * combination[i];
        }
        result += SpawnDelayHolder.BetweenSpawnsDelay * (totalPackAmount - 1);
        return result;
    }

    /// <summary>
    /// Ignored until Init has built waveData1.
    /// </summary>
    public void ReachedCore (short waveNum, short spawnId) {
        if (IsInitialized)
            waveData1[waveNum][spawnId].ReachedCore = true;
    }
    public void ReachedExit (short waveNum, short spawnId) {
        if (IsInitialized)
            waveData1[waveNum][spawnId].ReachedExit = true;
    }
    public void WaveKilledOrPassed (short waveNum, bool allUnitsareDead) {

    }

    private static short FileNum;
    [SerializeField]
    public short FullCycle;
    public short MaxFullCycle;
    /// <summary>
    /// Set by Restart and cleared by Init, so soul losses and game ends between the two are
    /// ignored.
    /// </summary>
    private bool isFinished = false;
    public bool CameraEnabled;
    public float TimeBeforeFirstWave;
    public float TimeBeforeWave;
    private string Name;
    /// <summary>
    /// b &gt; 0 counts as a win. A win increments FullCycle; at MaxFullCycle the scene is unloaded
    /// without reload. Otherwise each spawn's current HP becomes its AcceptableHp, and also its
    /// MinHp if it never reached the core, and every wave is made harder. A loss sets MaxHp for
    /// last-wave spawns that reached the exit and makes them easier. Both paths restart.
    /// </summary>
    private void OnGameResult (int a, int b) {
        Debug.LogError ("Game End");
        bool won = b > 0;
        if (won) {
            FullCycle++;
            if (FullCycle >= MaxFullCycle) {
                SceneManager.UnloadSceneAsync (SceneManager.GetActiveScene ());
                return;
            }

            for (short i = 0; i < waveData1.Count; i++) {
                foreach (var x in waveData1[i].Values) {
                    var spawn = CurrentSpawner.CurrentLevelData[i].GetSpawnDataByPath (x.SpawnId);
                    float hp = GetSpawnHp (spawn);
                    if (!x.ReachedCore) {
                        x.MinHp = hp;
                    }
                    x.AcceptableHp = hp;

                }
                AdjustDesiredSpawnHpHarder (i, CurrentSpawner.CurrentLevelData[i].SpawnDatas.ToArray ());
            }
            Restart ();
        } else if (!isFinished) {
            // Only the last wave is examined after a loss.
            short counter = (short)(waveData1.Count - 1);
            foreach (var x in waveData1[counter].Values) {
                var spawn = CurrentSpawner.CurrentLevelData[counter].GetSpawnDataByPath (x.SpawnId);
                float hp = GetSpawnHp (spawn);
                if (x.ReachedExit) {

                    x.MaxHp = hp;
                    AdjustDesiredSpawnHpEasier (counter, spawn);

                }
            }
            Restart ();
        }
    }

    /// <summary>
    /// Sets isFinished, saves the live spawner data into newBalance while the scene still exists,
    /// remembers the scene name, then unloads it; OnUnload reloads it.
    /// </summary>
    private void Restart () {
        isFinished = true;
        newBalance.Copy (CurrentSpawner);
        Name = SceneManager.GetActiveScene ().name;
        SceneManager.sceneUnloaded += OnUnload;
        SceneManager.UnloadSceneAsync (SceneManager.GetActiveScene ());
    }

    private void OnUnload (Scene arg0) {
        // Unsubscribes first so each Restart causes exactly one reload; the scene is reloaded
        // additively by name.
        SceneManager.sceneUnloaded -= OnUnload;
        SceneManager.LoadScene (Name, LoadSceneMode.Additive);

    }

    /// <summary>
    /// Writes each pack's unit stats back into newBalance's spawn lists in order, with a null after
    /// each pack. The List indexer does not grow a list, so those positions must already exist.
    /// </summary>
    private void RememberWaveBalance (WaveData wave) {
        int packOffset;
        foreach (var spawn in wave.Spawns) {
            packOffset = 0;
            foreach (var pack in spawn.Packs.Values) {
                foreach (var item in pack.units) {
                    newBalance.WaveList[wave.WaveNum].GetSpawnDataByPath (item.SpawnId).Units[packOffset] = item.Stats;
                    packOffset++;
                }
                newBalance.WaveList[wave.WaveNum].GetSpawnDataByPath (pack.SpawnId).Units[packOffset] = null;
                packOffset++;
            }
        }
    }

    /// <summary>
    /// Sets bounds from the balanced spawns: min = weakest × SpawnDiversity, max = strongest /
    /// SpawnDiversity. Other spawns above min are scaled toward min, and those below max toward
    /// max. Example: SpawnDiversity 2 and balanced 100 and 300 give min 200 and max 150; a spawn at
    /// 250 is scaled by 0.8, one at 120 by 1.25.
    /// </summary>
    private void AdjustSpawns (List<SpawnData> balancedSpawns, List<SpawnData> spawns) {
        SpawnData weakest = balancedSpawns[0], strongest = balancedSpawns[0];
        foreach (var x in balancedSpawns) {
            if (weakest.FullHp > x.FullHp) {
                weakest = x;
            }
            if (strongest.FullHp < x.FullHp) {
                strongest = x;
            }
        }
        float min = weakest.FullHp * SpawnDiversity, max = strongest.FullHp / SpawnDiversity;

        foreach (var spawn in spawns) {
            if (balancedSpawns.Contains (spawn))
                continue;
            if (spawn.FullHp > min) {
                RebalanceUniquePacks (spawn.UniquePacks, min / spawn.FullHp);
            }
            if (spawn.FullHp < max) {
                RebalanceUniquePacks (spawn.UniquePacks, max / spawn.FullHp);
            }
        }
    }
    /// <summary>
    /// The clamped factor is spread over pack types: each pass gives one more unique pack a
    /// DesiredHp, then recomputes the factor the rest need. Swaps are applied only if the planned
    /// total is within 10% of current HP × change; in every case the units are then copied to all
    /// pack copies.
    /// </summary>
    private void RebalanceUniquePacks (List<UniquePackData> uniquePacks, float change) {
        change = Mathf.Clamp (change, MinChange, MaxChange);
        List<UniquePackData> balancedPacks = new List<UniquePackData> ();
        foreach (var pack in uniquePacks) {
        }
        var actualChange = change;
        // Ends because each SetDesiredHpForNextPack call adds exactly one pack.
        while (balancedPacks.Count != uniquePacks.Count) {
            foreach (var pack in uniquePacks) {
                if (balancedPacks.Contains (pack))
                    continue;
                pack.RecalculateWithConstrains (balancedPacks, this);

            }

            SetDesiredHpForNextPack (uniquePacks, balancedPacks, actualChange);
            actualChange = RecalculateChange (uniquePacks, balancedPacks, change);
        }
        float expectedHp = 0, actual = 0;

        foreach (var pack in balancedPacks) {
            expectedHp += pack.DesiredHp * pack.Packs.Count;
            actual += pack.FullHp * pack.Packs.Count;
        }
        if ((Mathf.Abs ((expectedHp - actual * change) / (actual * change))) < .1f) {

            balancedPacks.ForEach (x => x.ApplyDesiredHp ());
        } else {
            Debug.LogError ("Pack Hereditary Replacement required");
        }
        foreach (var pack in uniquePacks) {
            pack.ApplChangesToMainData ();

        }
    }

    /// <summary>
    /// Factor the packs still unset need so the spawn total reaches its old HP × change. Example:
    /// two pack types of 100 HP each, change 1.5: target 300; if the first was set to 120, the rest
    /// need (300 - 120) / 100 = 1.8.
    /// </summary>
    private float RecalculateChange (List<UniquePackData> uniquePacks, List<UniquePackData> balancedPacks, float change) {
        float NewDesiredSpawnHp = 0, OldSpawnHp = 0, NotEdited = 0;
        if (balancedPacks.Count == uniquePacks.Count) {
            Debug.LogError ("all is balanced already");
            return change;
        }
        foreach (var pack in uniquePacks) {
            OldSpawnHp += pack.FullHp * pack.Packs.Count;
            if (balancedPacks.Contains (pack)) {
                NewDesiredSpawnHp += pack.DesiredHp * pack.Packs.Count;
            } else {
                NotEdited += pack.FullHp * pack.Packs.Count;
            }
        }

        float targetHp = OldSpawnHp * change;
        return (targetHp - NewDesiredSpawnHp) / NotEdited;
    }
    /// <summary>
    /// Shrinking picks the unset pack with the highest MinChangeWithUnits and never scales it below
    /// that floor; growing picks the lowest MaxChangeWithUnits and never above that ceiling. With
    /// the defaults 0.01 and 10, any factor between them is used as given.
    /// </summary>
    private void SetDesiredHpForNextPack (List<UniquePackData> uniquePacks, List<UniquePackData> balancedPacks, float change) {
        UniquePackData pack = null;
        float maxChange;
        if (change < 1) {
            maxChange = -1;
            foreach (var item in uniquePacks) {
                if (balancedPacks.Contains (item))
                    continue;
                if (item.MinChangeWithUnits > maxChange) {
                    pack = item;
                    maxChange = item.MinChangeWithUnits;
                }
            }
            pack.DesiredHp = Mathf.Max (change, maxChange) * pack.FullHp;
        } else {
            maxChange = float.MaxValue;
            foreach (var item in uniquePacks) {
                if (balancedPacks.Contains (item))
                    continue;
                if (item.MaxChangeWithUnits < maxChange) {
                    pack = item;
                    maxChange = item.MaxChangeWithUnits;
                }
            }
            pack.DesiredHp = Mathf.Min (change, maxChange) * pack.FullHp;
        }
        balancedPacks.Add (pack);
    }

    public void ApplyBalance () {
        // Copy reads from the spawner, so the saved list is installed first and then replaced by
        // the list of a new WaveItemObject built from it.
        CurrentSpawner.CurrentLevelData = newBalance.WaveList;
        WaveItemObject balanceCopy = new WaveItemObject ();
        balanceCopy.Copy (CurrentSpawner);
        CurrentSpawner.CurrentLevelData = balanceCopy.WaveList;
    }

    public void SetupPathMeasurementCheckPoints () {
    }

    /// <summary>
    /// A unit with its pack index and spawn path as WaveData.Init numbers them; the first
    /// constructor argument is not stored.
    /// </summary>
    public class UnitData {
        public UnitStats Stats;
        public short PackId;
        public short SpawnId;
        public bool ReachedCore = false;

        public UnitData (short id, short packId, short spawnId, UnitStats unit) {
            PackId = packId;
            SpawnId = spawnId;
            Stats = unit;
        }
    }
    /// <summary>
    /// FullHp and ReachedCore are valid only after Calculate. The second constructor makes a new
    /// list that holds the same UnitData objects as the unique pack's first copy.
    /// </summary>
    private class PackData {
        public List<UnitData> units;
        public float FullHp;
        public short SpawnId;
        public short PackId;
        public bool ReachedCore;
        public PackData (UnitData unit) {
            units = new List<UnitData> ();
            units.Add (unit);
            SpawnId = unit.SpawnId;
            PackId = unit.PackId;
        }
        public PackData (UniquePackData packToImpliment, short spawnId, short packId) {
            units = new List<UnitData> (packToImpliment.Packs[0].units);
            SpawnId = spawnId;
            PackId = packId;
        }
        public void Calculate () {
            FullHp = 0;
            ReachedCore = false;
            foreach (var unit in units) {
                FullHp += unit.Stats.MaxHp;
                if (unit.ReachedCore) {
                    ReachedCore = true;
                }
            }
        }
    }
    /// <summary>
    /// Groups identical packs within one spawn; units is the shared stat list for the group, and
    /// Length sums the spawn delays between its consecutive units.
    /// </summary>
    private class UniquePackData //here in spawn
    {
        public List<PackData> Packs;
        public UnitPack PackPrototype;
        public List<UnitStats> units;

        public float MinChangeWithUnits = .01f,
        MaxChangeWithUnits = 10,
        MinChangeWithPacks,
        MaxChangeWithPacks;
        public float FullHp;
        public float DesiredHp;
        public float Length;
        public UniquePackData (PackData pack) {
            Packs = new List<PackData> ();
            Packs.Add (pack);
            units = new List<UnitStats> ();
            for (int i = 0; i < pack.units.Count; i++) {
                units.Add (pack.units[i].Stats);
                if (i > 0) {
                    Length += SpawnDelayHolder.GetUnitSpawnDelay (units[i - 1].model, units[i].model);
                }
            }

            SetFullHp ();
        }

        public void RecalculateWithConstrains (List<UniquePackData> balancedPacks, AIBalancer balancer) {
            Debug.LogError ("tring to recalculate with constrains, пока нет");
        }

        /// <summary>
        /// Every grouped pack has the same unit count (IsEqual checks it), so the index i lines up
        /// in each pack.
        /// </summary>
        public void ApplChangesToMainData () {
            foreach (var pack in Packs) {
                for (int i = 0; i < units.Count; i++) {
                    pack.units[i].Stats = units[i];
                }
            }
        }
        /// <summary>
        /// Swaps units one step at a time until FullHp reaches or passes DesiredHp, or no swap is
        /// left, so raising can overshoot. Example: 100 toward 130 goes to 125, then 140, and
        /// stops.
        /// </summary>
        public void ApplyDesiredHp () {
            if (DesiredHp > FullHp) {
                while (DesiredHp > FullHp) {
                    if (!UpgradeUnit ()) {
                        break;
                    }
                }
            } else if (DesiredHp < FullHp) {
                while (DesiredHp < FullHp) {
                    if (!DowngradeUnit ()) {
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Picks among units whose hp exceeds the best replacement found so far. The swap uses
        /// the replacement found for targetI.
        /// </summary>
        private bool DowngradeUnit () {
            // Only the last qualifying index is swapped. Example: units 50 and 80 with weaker
            // versions 40 and 60: i=0 sets the bar to 40, i=1 qualifies (80 > 40), so 80 becomes
            // 60.
            int targetI = -1;
            UnitStats newUnit = null;
            float targetHp = -1;
            for (int i = 0; i < units.Count; i++) {
                if (targetHp < units[i].MaxHp) {
                    UnitStats candidate = UnitsClassScriptableObject.Link.GetWeakerUnit (units[i]);
                    if (candidate != null) {
                        newUnit = candidate;
                        targetHp = newUnit.MaxHp;
                        targetI = i;
                    }
                }
            }
            if (newUnit != null) {
                units[targetI] = newUnit;
                SetFullHp ();
                return true;
            }

            return false;

        }

        private void SetFullHp () {
            FullHp = 0;
            foreach (var x in units) {
                FullHp += x.MaxHp;
            }
        }

        /// <summary>
        /// Mirror of DowngradeUnit: a unit qualifies while its HP is below the best stronger
        /// replacement found so far. Example: units 50 and 80 with stronger versions 60 and 100:
        /// i=0 sets the bar to 60, and 80 does not qualify, so 50 becomes 60.
        /// </summary>
        private bool UpgradeUnit () {
            int targetI = -1;
            UnitStats newUnit = null;
            float targetHp = float.MaxValue;
            for (int i = 0; i < units.Count; i++) {
                if (targetHp > units[i].MaxHp) {
                    UnitStats candidate = UnitsClassScriptableObject.Link.GetStrongerUnit (units[i]);
                    if (candidate != null) {
                        newUnit = candidate;
                        targetHp = newUnit.MaxHp;
                        targetI = i;
                    }
                }
            }
            if (newUnit != null) {
                units[targetI] = newUnit;
                SetFullHp ();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares as multisets: it counts this pack's stats, then uses them up against the other
        /// pack's. Example: [A,A,B] equals [A,B,A], but [A,B,B] fails at the second B.
        /// </summary>
        public bool IsEqual (PackData pack) {
            if (units == null || pack.units == null || units.Count != pack.units.Count) {
                return false;
            }
            if (units.Count == 0)
                return true;

            Dictionary<UnitStats, int> dict = new Dictionary<UnitStats, int> ();
            for (int i = 0; i < units.Count; i++) {
                int res = 0;
                if (!dict.TryGetValue (units[i], out res)) {
                    dict.Add (units[i], 1);
                } else {
                    dict[units[i]] = res + 1;
                }
            }
            for (int i = 0; i < pack.units.Count; i++) {
                int res = 0;
                if (!dict.TryGetValue (pack.units[i].Stats, out res)) {
                    return false;
                } else {
                    res -= 1;
                    if (res <= 0) {
                        dict.Remove (pack.units[i].Stats);
                    } else {
                        dict[pack.units[i].Stats] = res;
                    }
                }
            }
            return dict.Count == 0;
        }

    }

    /// <summary>
    /// Allowed soul losses per wave before it counts as too hard; filled by the first Init.
    /// </summary>
    private Dictionary<short, short> HowMuchSoulsCanLosePerWave = new Dictionary<short, short> ();

    /// <summary>
    /// HP bounds for one spawn learned across runs: MaxHp from losses, MinHp and AcceptableHp from
    /// wins.
    /// </summary>
    private class SpawnData1 {
        public short SpawnId;
        public bool ReachedCore, ReachedExit;
        public float MinHp = 1, MaxHp = float.MaxValue;
        public float AcceptableHp;
        /// <summary>
        /// Reading this can clamp AcceptableHp to MaxHp. Example: Acceptable 100 and Max 300 give
        /// min(200, 180) = 180; Acceptable 100 and Max 80 set Acceptable to 80 and give 76.
        /// </summary>
        public float DesiredHp {
            get {
                Debug.LogWarning ($"MaxHp: {MaxHp}, MinHp: {MinHp}, AcceptableHp: {AcceptableHp}");
                if (AcceptableHp < MaxHp && AcceptableHp == 0) {
                    return (MaxHp + AcceptableHp) / 2;
                }
                if (AcceptableHp > MaxHp && MaxHp == 0) {
                    return (MaxHp + MinHp) / 2;
                }
                if (AcceptableHp >= MaxHp) {
                    AcceptableHp = MaxHp;
                    return AcceptableHp * .95f;
                }
                if (AcceptableHp < MaxHp) {
                    return Mathf.Min ((MaxHp + AcceptableHp) / 2, 1.8f * AcceptableHp);
                }
                return Mathf.Min ((MaxHp + MinHp) / 2, 1.8f * MinHp);
            }
        }
        public SpawnData1 (short spawnId) {
            SpawnId = spawnId;
        }
    }

    /// <summary>
    /// Calculate sums pack FullHp values, so packs must be calculated first; it also resets
    /// ReachedExit and rebuilds UniquePacks.
    /// </summary>
    private class SpawnData {
        public List<UniquePackData> UniquePacks;
        public SortedList<short, PackData> Packs;
        public float FullHp;
        public bool ReachedCore;
        public bool ReachedExit;
        public short SpawnId;
        public float AcceptableHp;
        public float MinHp = 1, MaxHp = float.MaxValue;
        public float DesiredHp {
            get {
                if (AcceptableHp < MaxHp) {
                    return (MaxHp + AcceptableHp) / 2;
                } else {
                    return (MaxHp + MinHp) / 2;
                }
            }
        }
        public SpawnData (PackData pack) {
            Packs = new SortedList<short, PackData> ();
            Packs.Add (pack.PackId, pack);
        }
        public void Calculate () {
            FullHp = 0;
            ReachedCore = false;
            ReachedExit = false;
            foreach (var pack in Packs.Values) {
                FullHp += pack.FullHp;
                if (pack.ReachedCore) {
                    ReachedCore = true;
                }
            }
            InitUniquePacks ();
        }
        internal void SetMaxHp () {
            MaxHp = FullHp;
        }

        /// <summary>
        /// Each pack joins the first group it matches by IsEqual, or else starts a new group.
        /// </summary>
        public void InitUniquePacks () {
            UniquePacks = new List<UniquePackData> ();
            UniquePackData data = null;
            foreach (var pack in Packs.Values) {
                data = UniquePacks.Find (x => x.IsEqual (pack));
                if (data == null) {
                    data = new UniquePackData (pack);
                    UniquePacks.Add (data);
                } else {
                    data.Packs.Add (pack);
                }
            }

        }
    }
    /// <summary>
    /// Builds packs from units by (PackId, SpawnId), spawns from packs by SpawnId, then calculates
    /// packs, spawns and the wave in that order.
    /// </summary>
    private class WaveData {
        public short WaveNum;
        public List<UnitData> Units;
        public List<PackData> Packs;
        public List<SpawnData> Spawns;
        public float FullHp;
        public bool ReachedCore;
        public WaveData () { }

        public WaveData (List<UnitData> data) {
            Units = data;
            Packs = new List<PackData> ();
            PackData p;
            foreach (var unit in Units) {
                p = null;
                if ((p = Packs.Find (x => x.PackId == unit.PackId && x.SpawnId == unit.SpawnId)) != null) {
                    p.units.Add (unit);
                } else {
                    Packs.Add (new PackData (unit));
                }
            }
            Spawns = new List<SpawnData> ();
            SpawnData s;
            foreach (var pack in Packs) {
                s = null;
                if ((s = Spawns.Find (x => pack.SpawnId == x.SpawnId)) != null) {
                    s.Packs.Add (pack.PackId, pack);
                } else {
                    Spawns.Add (new SpawnData (pack));
                }
            }
            Packs.ForEach (x => x.Calculate ());
            Spawns.ForEach (x => x.Calculate ());
            Calculate ();
        }

        public void Calculate () {
            FullHp = 0;
            foreach (var x in Spawns) {
                FullHp += x.FullHp;
                if (x.ReachedCore) {
                    ReachedCore = true;
                }
            }
        }

        internal SpawnData GetSpawn (short spawnId) {
            return Spawns.Find (x => x.SpawnId == spawnId);
        }

        /// <summary>
        /// Numbers units from the spawner data: the path becomes the spawn id, and each null bumps
        /// the pack index and resets the in-pack count. Example [A,B,null,C] on path 2 gives (0,0),
        /// (1,0), (0,1). Only a WaveData with no Units builds its lists; an existing one is just
        /// recalculated.
        /// </summary>
        internal void Init (SpawnManager.WaveItem waveItem, short waveNum) {
            WaveNum = waveNum;
            bool isNew = false;
            if (Units == null) {
                Units = new List<UnitData> ();
                isNew = true;
            }
            short SpawnCount = 0, PackCount, count;
            UnitData ub;
            foreach (var spawn in waveItem.SpawnDatas) {
                SpawnCount = (short)spawn.Path;
                PackCount = 0;
                count = 0;
                foreach (var unit in spawn.Units) {
                    if (unit == null) {
                        PackCount++;
                        count = 0;
                        continue;
                    }
                    if (isNew) {
                        Units.Add (new UnitData (count, PackCount, SpawnCount, unit));
                    } else {//не выходит мутировать, так как в пачках дублируются юнитсы
                    }
                    count++;
                }
            }
            if (isNew) {
                Packs = new List<PackData> ();
                PackData p;
                foreach (var unit in Units) {
                    p = null;
                    if ((p = Packs.Find (x => x.PackId == unit.PackId && x.SpawnId == unit.SpawnId)) != null) {
                        p.units.Add (unit);
                    } else {
                        Packs.Add (new PackData (unit));
                    }
                }
                Spawns = new List<SpawnData> ();
                SpawnData s;
                foreach (var pack in Packs) {
                    s = null;
                    if ((s = Spawns.Find (x => pack.SpawnId == x.SpawnId)) != null) {
                        s.Packs.Add (pack.PackId, pack);
                    } else {
                        Spawns.Add (new SpawnData (pack));
                    }
                }
            }
            Packs.ForEach (x => x.Calculate ());
            Spawns.ForEach (x => x.Calculate ());
            Calculate ();
        }
    }
}
