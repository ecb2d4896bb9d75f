/*
 * Records how much damage each tower type deals from each drop zone in each wave.
 * SetIdForAllDropZones numbers the zones. BuildTowers places every type in TowerTypesToBalance on
 * every non-default zone at DefaultDamage. Init subscribes to spawn and death messages and closes
 * all doors permanently. Spawned units get huge hit points so they keep taking hits, and each hit
 * is added to the TowerLevelData row for the attacker's zone and type and the unit's spawn and
 * wave. GetRowsString then gives text that TowerLevelData.LoadData reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Text;
using System.Linq;

public class TowerEvaluator : MonoBehaviour
{
    public TowerLevelData data;
    public bool AutoLoad;
    [SerializeField] private GameObject UnitsMap;
    public TowerType[] TowerTypesToBalance;
    public List<TowerBase> bases;
    public List<UnitTarget> units;
    /// <summary>
    /// The damage every test tower is set to; TowerLevelData divides recorded damage by it to
    /// rescale for a tower's real damage.
    /// </summary>
    public const float DefaultDamage = 320;

    public void SetIdForAllDropZones()
    {
        // Ids follow the order FindObjectsOfType returns; default zones keep their existing ids.
        short idNew = 0;
        foreach (var item in FindObjectsOfType<DropArea>())
        {
            if (item.IsDefaultDropZone)
            {
                continue;
            }
            item.id = idNew;
            ++idNew;
        }
    }
    public void Init()
    {
        Messenger<IBaseInfo>.AddListener("Object_Spawn_End", UnitSpawned);
        Messenger<UnitBase>.AddListener("Object_Die_End", UnitKilled);
        foreach (var item in FindObjectsOfType<PathBlocker>())
        {
            item.ClosePermanently();
        }
    }

    private void OnDestroy()
    {
        Messenger< IBaseInfo >.RemoveListener("Object_Spawn_End", UnitSpawned);
        Messenger<UnitBase>.RemoveListener("Object_Die_End", UnitKilled);
    }

    private void UnitSpawned(IBaseInfo obj)
    {
        UnitTarget ut;
        if ((ut = obj.myTarget as UnitTarget) != null)
        {
            units.Add(ut);
            ut.TakeDamageEvent += (x, y) => TookDamage(x, y, ut);
            // HP is far above any expected total so units survive recording; MaxHP is set
            // separately to 100.
            ut.HP = 100000000;
            ut.MaxHP = 100;
        }
    }

    private void UnitKilled(UnitBase obj)
    {
        var re = obj.myTarget as UnitTarget;
        if (units.Contains(re))
        {
            units.Remove(re);
        }
    }

    void Awake()
    {
        // Loads at Awake only when AutoLoad is set, an asset is assigned and no rows exist.
        if (AutoLoad && data.MyRowsTextAsset != null && data.rows == null)
        {
            LoadData(data.MyRowsTextAsset.text);
        }
    }

    public SortedList<short, List<Row>> rows = new SortedList<short, List<Row>>();

    public void BuildTowers()
    {
        var allDrops = FindObjectsOfType<DropArea>();
        // All-zero ids are taken to mean SetIdForAllDropZones has not run.
        if (allDrops == null || allDrops.Length == 0 || Array.TrueForAll(allDrops, x => x.id == 0))
        {
            throw new Exception("Ids for dropzones are not set");
        }
        foreach (var item in allDrops)
        {
            if (item.IsDefaultDropZone)
            {
                continue;
            }
            foreach (var type in TowerTypesToBalance)
            {
                var combo = ComboResolver.GetCombo(type);
                if (combo == null)
                {
                    Debug.LogError($"Failed to build tower for {type}");
                    // A missing combo ends the whole build, not just this type.
                    return;
                }
                var tower = Instantiate(combo.Prefab, item.transform.position, item.transform.rotation).GetComponent<TowerBase>();
                if (UnitsMap == null) { UnitsMap = GameObject.Find("UnitsMap"); }
                tower.transform.SetParent(UnitsMap.transform);
                var proto = tower.gameObject.AddComponent<Prototype>();
                proto.MyBasis = combo.TowerBasis;
                proto.MyModes = new ModulePrototypeInterLayer[5];
                for (int i = 0; i < proto.MyModes.Length; i++)
                {
                    proto.MyModes[i] = new ModulePrototypeInterLayer();
                }
                var index = 0;
                for (int i = 0; i < combo.Modules.Count; i++)
                {
                    proto.MyModes[i].module = ScriptableObjectDatabase.GetModuleS(combo.Modules[i].SpriteName);
                    proto.MyModes[i].IsModStable = true;
                    tower.choosenMods.Add(i);
                }
                proto.MyElement = ScriptableObjectDatabase.GetElementS(ElementType.None);
                tower.Init(proto, item);
                tower.MyTowerType = type;
                tower.gameObject.SetActive(true);
                // Measurement runs at DefaultDamage regardless of the prefab's own damage.
                tower.MyAttackers[0].Damage = DefaultDamage;
            }
        }
    }

    public void SendWave()
    {
        // The soul cap of 10000 is broadcast before the wave is sent; both messages tolerate
        // having no listener.
        Messenger<int>.Broadcast("set_max_soul", 10000, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("next_wave_send_by_user", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    private void TookDamage(int arg1, DamageType arg2, UnitTarget target)
    {
        // Negative amounts are ignored, as are hits with no LastAttacker, since those cannot be
        // tied to a tower.
        if (arg1 < 0)
        {
            return;
        }
        if (target.LastAttacker == null)
        {
            return;
        }
        {
            // The hit is scaled by the unit's UnitDataGatherer.Mul; GetRow creates the row when it
            // is missing.
            data.GetRow(target).DamageCount += (arg1 * target.GetComponent<UnitDataGatherer>().Mul);
        }
    }

    public StringBuilder GetRowsString()
    {
        return data.GetRowsString();
    }

    private static Predicate<DropArea> idIsZero;

    public void LoadData(string text)
    {
        data.LoadData(text);
    }
}
