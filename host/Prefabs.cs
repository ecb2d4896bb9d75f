using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

/// <summary>The battle's prefabs (towers, units, their parts) and the combos, kept under an inactive holder.</summary>
public static class Prefabs
{
    /// <summary>The combo towers for ComboResolver: a two-module combo and an aura tower.</summary>
    public static List<Combo> Combos;
    /// <summary>The plain tower (no modules), which ComboResolver keeps apart from the combos.</summary>
    public static Combo PlainTower;
    /// <summary>EffectsVisualManager's special effects: the level-up flash (VolcanoV2's effect, as TowerManagerView asks).</summary>
    public static EffectsDictionary Effects;
    /// <summary>The HP bar the unit visuals load as "Models\hpBar".</summary>
    public static GameObject HpBar;

    static Transform holder;
    static UnitBase unit;
    static Dictionary<string, GameObject> towers;

    public static void Create()
    {
        holder = new GameObject("Prefabs").transform;
        holder.gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder.gameObject);
        towers = new Dictionary<string, GameObject>();
        foreach (Basis basis in GameData.Bases)
            towers[basis.name] = NewTower(basis.name, false);
        towers[AuraBasis] = NewTower(AuraBasis, true);
        PlainTower = NewCombo(TowerType.Default, "BaseBasis");
        Combos = new List<Combo>
        {
            NewCombo(TowerType.Gauss, "Gauss", typeof(DamageUp), typeof(AttackSpeedUp)),
            NewCombo(TowerType.DamageAuraTower, AuraBasis, typeof(DamageAura)),
        };
        HpBar = SceneKit.Add<HPBarController>("hpBar", holder).gameObject;
        Resources.Register("Models\\hpBar", HpBar);
        unit = NewUnit();
        Effects = ScriptableObject.CreateInstance<EffectsDictionary>();
        Effects.Effects = new List<Effect> { new Effect { MyKey = new Key(TowerType.VolcanoV2, ElementType.None, 0),
            Prefab = SceneKit.Add<ParticleSystem>("LevelUpEffect", holder).gameObject } };
    }

    /// <summary>The basis of the aura tower (the Disruptor).</summary>
    const string AuraBasis = "Disruptor";

    /// <summary>The tower prefab of a tower base (Basis) by its name.</summary>
    public static GameObject Tower(string basisName)
    {
        return towers.TryGetValue(basisName, out GameObject tower) ? tower : null;
    }

    /// <summary>The enemy unit prefab that UnitPoolSpawner copies for every spawn (UnitStats pick its model and numbers).</summary>
    public static UnitBase Unit()
    {
        return unit;
    }

    /// <summary>
    /// A tower: TowerBase, TowerAI, TowerClick, a box collider to click on, its visual two levels down, one gun (its range trigger is made by the
    /// Attacker when the tower's stats are set); an aura tower has an aura gun and an Aura whose watcher sees the towers around.
    /// </summary>
    static GameObject NewTower(string basisName, bool aura)
    {
        GameObject go = new GameObject("Tower_" + basisName);
        go.transform.SetParent(holder, false);
        TowerBase tower = go.AddComponent<TowerBase>();
        go.AddComponent<TowerAI>();
        go.AddComponent<TowerClick>();
        tower.col = go.AddComponent<BoxCollider>();
        GameObject body = new GameObject("Body");
        body.transform.SetParent(go.transform, false);
        TowerVisual visual = SceneKit.Add<TowerVisual>("Visual", body.transform);
        visual.StealthMaterial = new Material(Shader.Find("Stealth"));
        GameObject gun = new GameObject("Gun");
        gun.transform.SetParent(go.transform, false);
        if (!aura)
        {
            gun.AddComponent<ModuleAttacker>();
            return go;
        }
        gun.AddComponent<AuraAttacker>();
        GameObject watcher = new GameObject("AuraWatcher");
        watcher.transform.SetParent(go.transform, false);
        CapsuleCollider range = watcher.AddComponent<CapsuleCollider>();
        range.isTrigger = true;
        range.radius = 12;
        range.height = 48;
        Aura a = go.AddComponent<Aura>();
        Set(a, "towerBase", tower);
        Set(a, "myBase", tower);
        Set(a, "watcher", watcher.AddComponent<SimpleWatcher>());
        return go;
    }

    static Combo NewCombo(TowerType type, string basisName, params Type[] modules)
    {
        Combo combo = ScriptableObject.CreateInstance<Combo>();
        combo.name = type.ToString();
        combo.MyTowerType = type;
        combo.Prefab = Tower(basisName);
        combo.TowerBasis = GameData.Basis(basisName);
        combo.Modules = modules.Select(m => (ModulePrototype)ScriptableObject.CreateInstance(m)).ToList();
        combo.LockModules = new List<ModulePrototype>(combo.Modules);
        return combo;
    }

    /// <summary>
    /// A unit: UnitBase, UnitTarget, Movement with its NavMeshAgent, FSMAI and a body collider; its visual sits two levels
    /// down (as DefaultUnitVisual expects) with one model for every kind of unit.
    /// </summary>
    static UnitBase NewUnit()
    {
        GameObject go = new GameObject("Unit");
        go.transform.SetParent(holder, false);
        // Units' layer 9: the on-kill blasts look for colliders with the layer mask 512.
        go.layer = 9;
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<UnitTarget>();
        go.AddComponent<Movement>();
        go.AddComponent<FSMAI>();
        go.AddComponent<CapsuleCollider>();
        UnitBase unit = go.AddComponent<UnitBase>();
        GameObject body = new GameObject("Body");
        body.transform.SetParent(go.transform, false);
        DefaultUnitVisual visual = SceneKit.Add<DefaultUnitVisual>("Visual", body.transform);
        UnitModelData model = SceneKit.Add<UnitModelData>("Model", visual.transform);
        model.myRenderers = new List<Renderer>();
        Type entryType = typeof(DefaultUnitVisual).Assembly.GetType("DopUnitModelData");
        object entry = Activator.CreateInstance(entryType);
        entryType.GetField("model").SetValue(entry, model);
        IList list = (IList)Get(visual, "unitsList");
        list.Add(entry);
        return unit;
    }

    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Set(object target, string field, object value) => target.GetType().GetField(field, Fields).SetValue(target, value);

    static object Get(object target, string field) => target.GetType().GetField(field, Fields).GetValue(target);
}
