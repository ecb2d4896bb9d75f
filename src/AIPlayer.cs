/*
 * Drives a computer opponent that spends energy on towers and doors. Init runs from Update once
 * IsActivated is set. It finds the spawner, doors and drop zones, attaches trigger watchers to the
 * doors, and loads recorded damage rows from the asset Start picked for the mission level. Every
 * TimeBetweenActions seconds, Update holds back energy for doors whose RemainingTime is under 20,
 * runs NextAction when it is affordable, and then calls PickAction for the next one. PickAction
 * scores build and upgrade choices against each upcoming wave's per-path hit points left after the
 * current towers' recorded damage, and the strategy ranks them. DoorISAtRisk can replace the
 * pending choice with closing a door.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIPlayer : MonoBehaviour
{
    public TowerLevelData Data;
    public SpawnManager CurrentSpawner;
    /// <summary>
    /// Doors found in Init. An index here is also the door's index in pathsWatchers and the DropId
    /// of a UseDoor action.
    /// </summary>
    public PathBlocker[] paths;
    public List<SimpleWatcher> pathsWatchers;
    /// <summary>
    /// Reads the shared generator's energy on each access, so the value drops after SpendEnergy
    /// within the same Update.
    /// </summary>
    private float Energy { get { return EnergyGenerator.Link.Energy; } }
    public Strategy CurrentStrategy;
    public bool IsActivated;
    public bool IsInitialized;
    /// <summary>
    /// The action to run once it is affordable. It is null until the first PickAction, which Update
    /// calls when it finds it null.
    /// </summary>
    public AIBalancer.Choice NextAction;
    public float TimeBetweenActions;
    /// <summary>
    /// The Time.time at which Update next evaluates; each evaluation pushes it TimeBetweenActions
    /// ahead.
    /// </summary>
    public float NextActionTime;

    private void Awake()
    {
        // Created here so Start can set its asset before Init loads it.
        Data = new TowerLevelData();
    }


    void Start()
    {
        var level = DataHolder.Link.mission.Level;
        // Mission levels start at 1, so level 1 takes TowerDamageTextAssets[0].
        Data.MyRowsTextAsset = TowerDamageTextAssets[level - 1];

    }

    /// <summary>
    /// Energy that Update keeps back for doors; it is recomputed on each evaluation.
    /// </summary>
    private float ReservedEnergy = 0;

    /// <summary>
    /// Called through a door watcher's UnitPassed event, with num as the door's index. When an
    /// enemy has entered and the door's RemainingTime is 0, it turns NextAction into closing that
    /// door. If NextAction already targets this door, it is left unchanged. The cost is 1 with
    /// FreeDoors, otherwise the door's own GetCost.
    /// </summary>
    private void DoorISAtRisk(IBaseControl arg1, bool enemyEntered, short num)
    {

        if (enemyEntered && paths[num].RemainingTime == 0)
        {
            if (NextAction.actionType != AIBalancer.ActionType.UseDoor || NextAction.DropId != num)
            {
                NextAction.actionType = AIBalancer.ActionType.UseDoor;
                NextAction.DropId = num;
                if (FreeDoors)
                {
                    NextAction.Cost = 1;
                }
                else
                {
                    NextAction.Cost = paths[num].GetCost();
                }
            }
        }
    }


    /// <summary>
    /// Non-default drop zones keyed by id, and the towers this player built keyed by the id of the
    /// drop zone they stand on.
    /// </summary>
    private Dictionary<short, DropArea> AllDrops;
    private Dictionary<short, TowerBase> AllTowers;

    private GameObject UnitsMap;
    public TextAsset[] TowerDamageTextAssets;

    public void Init()
    {
        NextAction = null;
        IsInitialized = true;
        CurrentSpawner = FindObjectOfType<SpawnManager>();
        Messenger<short, bool>.AddListener("wave_is_clear", WaveKilledOrPassed);
        pathsWatchers = new List<SimpleWatcher>();

        paths = FindObjectsOfType<PathBlocker>();
        for (short i = 0; i < paths.Length; i++)
        {
            pathsWatchers.Add(paths[i].gameObject.AddComponent<SimpleWatcher>());
            (pathsWatchers[i].Side) = Side.Hero;

            // Adds a trigger capsule (radius 5, height 20) around the door, which the Hero-side
            // watcher uses.
            pathsWatchers[i].MyCollider = paths[i].gameObject.AddComponent<CapsuleCollider>();
            (pathsWatchers[i].MyCollider as CapsuleCollider).radius = 5;
            (pathsWatchers[i].MyCollider as CapsuleCollider).height = 20;
            pathsWatchers[i].MyCollider.isTrigger = true;
            // Layer 2 is Unity's built-in Ignore Raycast layer.
            paths[i].gameObject.layer = 2;
            short num = i; // must use separate variables if using lambda.
            pathsWatchers[i].UnitPassed += (x, y) => DoorISAtRisk(x, y, num);
        }

        // Needs MyRowsTextAsset, which Start sets.
        Data.LoadData();

        AllTowers = new Dictionary<short, TowerBase>();
        AllDrops = new Dictionary<short, DropArea>();
        foreach (var item in FindObjectsOfType<DropArea>())
        {
            if (item.IsDefaultDropZone)
            {continue;}
            // Dictionary.Add throws if two non-default zones share an id.
            AllDrops.Add(item.id, item);
        }
    }

    /// <summary>
    /// Places a tower of the given type on a zone from AllDrops. It instantiates the combo prefab
    /// at the zone, parents it under the scene's UnitsMap object, and builds a Prototype with the
    /// combo's basis, the strategy's upgrades and five module slots, the first of which hold the
    /// combo's modules. Adding to AllTowers throws if the zone already has a tower; PickAction
    /// offers builds only on empty zones.
    /// </summary>
    public void BuildTower(short areaId, TowerType type)
    {
        Debug.Log($"Building Tower {type} on Area {areaId}");
        DropArea area = AllDrops[areaId];
        var combo = ComboResolver.GetCombo(type);
        if (combo == null)
        {
            Debug.LogError($"Failed to build tower for {type}");
            return;
        }
        var tower = Instantiate(combo.Prefab, area.transform.position, area.transform.rotation).GetComponent<TowerBase>();
        // Looked up by name once and cached.
        if (UnitsMap == null) { UnitsMap = GameObject.Find("UnitsMap"); }
        tower.transform.SetParent(UnitsMap.transform);
        var proto = tower.gameObject.AddComponent<Prototype>();
        proto.MyBasis = combo.TowerBasis;
        proto.MyModes = new ModulePrototypeInterLayer[5];

        proto.MyUpgrades = new List<Upgrade>();
        proto.MyUpgradeTypes = new List<UpgradeType>();
        // Upgrades and their types are kept in parallel lists with matching indexes.
        foreach (var item in CurrentStrategy.Upgrades)
        {
            proto.MyUpgrades.Add(item.upgrade);
            proto.MyUpgradeTypes.Add(item.type);
        }


        for (int i = 0; i < proto.MyModes.Length; i++)
        {
            proto.MyModes[i] = new ModulePrototypeInterLayer();
        }
        var index = 0;
        // Each combo module fills the slot with the same index and is recorded as chosen on the
        // tower.
        for (int i = 0; i < combo.Modules.Count; i++)
        {
            proto.MyModes[i].module = ScriptableObjectDatabase.GetModuleS(combo.Modules[i].SpriteName);
            proto.MyModes[i].IsModStable = true;
            tower.choosenMods.Add(i);
        }
        proto.MyElement = ScriptableObjectDatabase.GetElementS(ElementType.None);
        tower.Init(proto, area);
        tower.MyTowerType = type;
        tower.gameObject.SetActive(true);
        AllTowers.Add(areaId, tower);
    }

    /// <summary>
    /// Expects a tower already built on the zone; the indexer throws otherwise.
    /// </summary>
    public void UpgradeTower(short areaId)
    {
        Debug.Log($"Upgrading Tower {AllTowers[areaId].MyTowerType} placed on Area {areaId}");
        AllTowers[areaId].LevelUp();
    }


    public bool FreeDoors;
    public bool FirstTowerCredit;

    void Update()
    {
        // Init runs lazily on the first frame the player is active.
        if (IsActivated && !IsInitialized)
        {
            Init();
        }
        if (IsActivated && NextActionTime < Time.time)
        {
            NextActionTime = Time.time + TimeBetweenActions;
            // PickAction must run before the reservation check, because the check reads
            // NextAction.actionType.
            if (NextAction == null)
            {
                PickAction();
            }
            ReservedEnergy = 0;
            // Example: two doors with RemainingTime 5 and 30, each costing 3, reserve 3 energy, so
            // a 10-energy tower needs at least 13. With FreeDoors, each such door reserves 1.
            if (FreeDoors)
            {
                foreach (var item in paths)
                {
                    if (item.RemainingTime < 20)
                    {
                        ReservedEnergy++;
                    }
                }
            }
            else
            {
                foreach (var item in paths)
                {
                    if (item.RemainingTime < 20)
                    {
                        ReservedEnergy += item.GetCost();
                    }
                }
            }
            // A door action ignores the reserve and needs only its own cost.
            if (NextAction.actionType == AIBalancer.ActionType.UseDoor)
            {
                ReservedEnergy = 0;
            }
            // With FirstTowerCredit, the first build runs whatever the current energy is, passing
            // true as SpendEnergy's second argument.
            if (FirstTowerCredit && AllTowers.Count == 0 && NextAction.actionType == AIBalancer.ActionType.BuildTower)
            {
                EnergyGenerator.Link.SpendEnergy(NextAction.Cost, true);
                ExecuteAction();
                PickAction();
            }
            else if (NextAction.Cost + ReservedEnergy <= Energy)
            {
                // After an executed action, a fresh choice is picked at once; otherwise the same
                // NextAction is retried at the next interval.
                EnergyGenerator.Link.SpendEnergy(NextAction.Cost);
                ExecuteAction();
                PickAction();
            }
        }
    }

    /// <summary>
    /// UseSkill, like any other unlisted type, does nothing beyond the energy Update has already
    /// spent.
    /// </summary>
    public void ExecuteAction()
    {
        switch (NextAction.actionType)
        {
            case AIBalancer.ActionType.BuildTower:
                BuildTower(NextAction.DropId, NextAction.towerType);
                break;
            case AIBalancer.ActionType.UpgradeTower:
                UpgradeTower(NextAction.DropId);
                break;
            case AIBalancer.ActionType.UseDoor:
                Debug.LogWarning("Closing Door");
                paths[NextAction.DropId].Close();
                break;
            case AIBalancer.ActionType.UseSkill:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Scores candidate actions and stores the best in NextAction. For each wave the strategy
    /// selects, unitHps holds per-path hit points minus the damage current towers recorded on those
    /// paths, shifted and scaled so the largest need is 1. Each choice then gets one effectiveness
    /// per wave against those needs. MaximumsEffectiveness keeps the best score per wave across all
    /// choices, and the strategy combines them into FinalEffectiveness.
    /// </summary>
    public void PickAction()
    {
        short waveNum = CurrentSpawner.waveIndex;
        // Negative wave indexes are clamped to 0.
        waveNum = (short)Mathf.Max(0, waveNum);
        var wavesToLook = CurrentStrategy.GetWaveNums(waveNum, (short)CurrentSpawner.CurrentLevelData.Count);
        var unitHps = new SortedList<short, float[]>();
        foreach (var wave in wavesToLook)
        {
            float[] hpsPaths = GetWaveHp(wave);
            // The damage array is sized by path count, matching GetWaveHp, so Diff pairs the
            // entries per path.
            var damages = Data.GetWaveDamage(AllTowers, wave, (short)CurrentSpawner.path.Count);
            var diff = Diff(hpsPaths, damages);
            var m = Mathf.Min(diff);
            for (int i = 0; i < diff.Length; i++)
            {
                // Adds the minimum's magnitude to every entry, then divides by the maximum. Example: diffs {4,
                // 2} give m = 2, so {6, 4}, normalised to {1, 0.67}.
                diff[i] += Mathf.Abs(m);
                if (float.IsNaN(diff[i])) { Debug.LogError("problem in damage diffs"); }
            }
            Normalize(diff);
            unitHps.Add(wave, diff);
        }

        var Choices = new List<AIBalancer.Choice>();

        List<TowerType> types = CurrentStrategy.GetAvailiableTowerTypes(AllTowers);
        int maxLvl = CurrentStrategy.GetMaxLevel(AllTowers);

        // Without strategy zones, every non-default zone is considered.
        if (CurrentStrategy.ActiveDropZones == null || CurrentStrategy.ActiveDropZones.Count == 0)
        {
            DropZonesAvailiable = AllDrops.Keys;
        }
        else
        {
            DropZonesAvailiable = CurrentStrategy.ActiveDropZones;
        }

        foreach (var item in DropZonesAvailiable)
        {
            if (AllTowers.ContainsKey(item))
            {
                // Until the strategy's minimum tower count is reached, occupied zones offer no
                // upgrades, so only builds compete.
                if (AllTowers.Count < CurrentStrategy.MinTowersCount)
                {
                    continue;
                }
                if (AllTowers[item].Level < maxLvl)
                {
                    TowerType towerType = AllTowers[item].MyTowerType;
                    int lvl = AllTowers[item].Level;
                    Basis basis = ComboResolver.GetCombo(towerType).TowerBasis;
                    // An upgrade choice carries the damage gain and cost step of one level.
                    // Example: at level 2 with BaseTotalCost {100, 250, 450}, the cost is 450 -
                    // 250 = 200 and the gain is GetDamage(3) - GetDamage(2).
                    Choices.Add(new AIBalancer.Choice(item, AIBalancer.ActionType.UpgradeTower, towerType, basis.GetDamage(lvl + 1) - basis.GetDamage(lvl), basis.BaseTotalCost[lvl] - basis.BaseTotalCost[lvl - 1]));
                }
            }
            else

                foreach (var type in types)
                {
                    var basis = ComboResolver.GetCombo(type).TowerBasis;
                    // Empty zones get one build choice per available type, with level-1 damage and
                    // the first cost entry.
                    Choices.Add(new AIBalancer.Choice(item, AIBalancer.ActionType.BuildTower, type, basis.GetDamage(1), basis.BaseTotalCost[0]));
                }
        }


        var MaximumsEffectiveness = new SortedList<short, float>();
        foreach (var item in Choices)
        {
            foreach (var wave in wavesToLook)
            {
                // GetDamages estimates per-path damage for the choice's damage value at its zone,
                // using the recorded rows.
                item.Effectiveness.Add(wave, item.getEffectivness(Data.GetDamages(wave, item.towerType, item.DropId, item.DmgDiff, (short)CurrentSpawner.path.Count), unitHps[wave]));
                if (!MaximumsEffectiveness.ContainsKey(wave))
                {
                    MaximumsEffectiveness.Add(wave, item.Effectiveness[wave]);
                }
                else
                {
                    MaximumsEffectiveness[wave] = Mathf.Max(MaximumsEffectiveness[wave], item.Effectiveness[wave]);
                }
            }
        }

        foreach (var item in Choices)
        {
            CurrentStrategy.CalculateFinalEffectiveness(item, MaximumsEffectiveness, waveNum, (short)CurrentSpawner.CurrentLevelData.Count);
        }

        NextAction = PickBestchoice(Choices);
    }

    /// <summary>
    /// Returns the choice with the highest FinalEffectiveness. On ties the earliest in the list
    /// wins, since only a strictly larger value replaces it.
    /// </summary>
    private AIBalancer.Choice PickBestchoice(List<AIBalancer.Choice> choices)
    {
        if (choices == null || choices.Count == 0)
        {
            // With no choices, returns a UseSkill placeholder on zone -1. Its float.MaxValue cost
            // keeps the energy check in Update from passing for any smaller energy. Update only
            // re-picks after running an action, so the placeholder stays until DoorISAtRisk
            // replaces it.
            return new AIBalancer.Choice(-1, AIBalancer.ActionType.UseSkill, TowerType.Blaster, 1, float.MaxValue);
        }
        else
        {
            var current = choices[0];
            foreach (var item in choices)
            {
                if (item.FinalEffectiveness > current.FinalEffectiveness)
                {
                    current = item;
                }
            }
            return current;
        }
    }

    /// <summary>
    /// Divides every entry in place by the largest, so the largest becomes 1.
    /// </summary>
    public void Normalize(float[] arr)
    {
        var max = Mathf.Max(arr);
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = arr[i] / max;
        }
    }

    /// <summary>
    /// Element-wise a minus b over a's length; b needs at least as many entries.
    /// </summary>
    public float[] Diff(float[] a, float[] b)
    {
        float[] diff = new float[a.Length];
        for (int i = 0; i < a.Length; i++)
        {
            diff[i] = a[i] - b[i];
        }
        return diff;
    }

    /// <summary>
    /// Total MaxHp sent down each path in one wave, indexed by path number.
    /// </summary>
    public float[] GetWaveHp(short waveNum)
    {
        var Sums = new float[CurrentSpawner.path.Count];
        foreach (var item in CurrentSpawner.CurrentLevelData[waveNum].SpawnDatas)
        {
            // Each spawn entry adds to its path's total, so two spawns on one path are summed.
            Sums[item.Path] += GetSpawnHp(item);
        }
        return Sums;
    }


    /// <summary>
    /// Sums the MaxHp of one spawn point's units, skipping null entries.
    /// </summary>
    public float GetSpawnHp(SpawnManager.SpawnPointData data)
    {
        float sum = 0;
        foreach (var item in data.Units)
        {
            if (item == null)
            {
                continue;
            }
            sum += item.MaxHp;
        }
        return sum;
    }

    /// <summary>
    /// Registered on wave_is_clear in Init; it only logs.
    /// </summary>
    public void WaveKilledOrPassed(short waveNum, bool allUnitsareDead)
    {
        Debug.Log($"Wave {waveNum} is " + (" killed " + " &" + (allUnitsareDead ? $" CLEAR" : " DANGER")));
    }

    /// <summary>
    /// The zones PickAction considers; set on each call.
    /// </summary>
    private ICollection<short> DropZonesAvailiable;
    public SortedList<short, List<Row>> rows = new SortedList<short, List<Row>>();
}
