/*
 * Assembles the battle scene in code. A BattleScene root holds the spawning, energy, effects,
 * tower and UI components, while UnitsMap and the MapCreator are created as top-level objects.
 * Build creates each object and writes its links directly or through the reflection helpers Set
 * and Get, and calls SceneKit.Fill on an object only after the links set by hand on it. Clicks are
 * wired by adding SimpleButton components whose onClick calls the managers' methods. Later steps
 * read fields that earlier Fill calls produced, and BattleServicePanels.Configure, which searches
 * the finished root, runs last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The battle scenes, one a race: the map loader (MapCreator) and the battle's managers, views and buttons.
/// Managers are linked by hand; views get their empty links filled.
/// </summary>
public static class BattleScene
{
    /// <summary>
    /// GetField with these flags finds fields declared on the runtime type and non-private
    /// inherited ones, but not private fields declared in a base class.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Build(MapRaceType race)
    {
        Transform root = new GameObject("BattleScene").transform;
        // UnitsMap stays at the top level and is shared by the pool, the tower creator and the
        // scene buttons.
        GameObject unitsMap = new GameObject("UnitsMap");
        TouchCamera camera = SceneKit.Add<TouchCamera>("Camera");

        UnitPoolSpawner pool = Add<UnitPoolSpawner>("UnitPoolSpawner", root);
        pool.UnitsMap = unitsMap;
        pool.Unit = pool.UnitSimply = Prefabs.Unit();
        // Enemies stand on side 1, towers on side 0.
        pool.Side = 1;
        SpawnManager spawner = Add<SpawnManager>("SpawnManager", root);
        spawner.PoolSpawner = pool;
        spawner.LevelsData.AddRange(LevelsData.Waves);
        DropZonesController dropZones = Add<DropZonesController>("DropZones", root);
        Add<GlobalEnemyWatcher>("GlobalEnemyWatcher", root);
        EnergyGenerator generator = Add<EnergyGenerator>("EnergyGenerator", root);
        generator.EnergyPerWave.AddRange(new[] { 0, 20, 20, 20, 20, 20 });
        SceneKit.Add<EnergyGeneratorView>("EnergyGeneratorView", root);
        EffectsVisualManager effects = SceneKit.Add<EffectsVisualManager>("EffectsVisualManager", root);
        // The two prefab objects are built as children of the effects manager so that Hold can
        // move them aside.
        Set(effects, "SpecialDictionary", Prefabs.Effects);
        Set(effects, "unitsRevenuePrefab", SceneKit.Add<EnergyText>("EnergyText", effects.transform).gameObject);
        Set(effects, "auraBallPrefab", SceneKit.Add<AuraBallVisual>("AuraBall", effects.transform).gameObject);
        effects.AOEDamageOnKill = SceneKit.Add<AOEOnKillVisualEffect>("AOEOnKillEffect", effects.transform);
        // Hold moves every child made above, AOEOnKillEffect included, under an inactive holder.
        Hold(effects);

        // The MapCreator gets its own top-level object, and its Map, Paths and MainPathPoint
        // anchors are its children.
        MapCreator map = new GameObject("MapCreator").AddComponent<MapCreator>();
        Set(map, "levels", LevelsData.Levels);
        Set(map, "prefabs", LevelsData.MapPrefabs);
        Set(map, "pathPrefabs", LevelsData.PathPrefabs);
        Set(map, "dopPathPointPrefab", LevelsData.DopPathPoint);
        Set(map, "dropAreaPrefab", LevelsData.DropArea);
        Set(map, "spawnManager", spawner);
        Set(map, "dropZones", dropZones);
        Set(map, "tCamera", camera);
        Set(map, "whenceMap", Add<Transform>("Map", map.transform));
        Set(map, "whencePath", Add<Transform>("Paths", map.transform));
        Set(map, "dopPathTarget", Add<Transform>("MainPathPoint", map.transform));

        RacialMapCustomizer customizer = Add<RacialMapCustomizer>("RacialMapCustomizer", root);
        Set(customizer, "spawner", spawner);
        Set(customizer, "generator", generator);
        Set(customizer, "terranLevelDatas", LevelsData.Terran);
        Set(customizer, "zergLevelDatas", LevelsData.Zerg);
        SceneKit.Fill(customizer);

        TowerCreator creator = Add<TowerCreator>("TowerCreator", root);
        TowerCreatorView creatorView = SceneKit.Add<TowerCreatorView>("TowerCreatorView", root);
        // Five cards, TowerCard1 to TowerCard5, passed as a List.
        Set(creatorView, "towersViews", new[] { 1, 2, 3, 4, 5 }.Select(i => SceneKit.Add<TowerProtatypeView>("TowerCard" + i, creatorView.transform)).ToList());
        Set(creator, "view", creatorView);
        Set(creator, "UnitsMap", unitsMap);
        Set(creator, "StartTowerPrefab", Prefabs.Tower("BaseBasis"));
        // A copy of the drop area prefab under root, flagged as the default zone and handed to the
        // creator.
        DropArea nowhere = Object.Instantiate(LevelsData.DropArea, root);
        nowhere.name = "DefaultDropArea";
        nowhere.IsDefaultDropZone = true;
        Set(creator, "defaultDropArea", nowhere);
        TowerManager manager = Add<TowerManager>("TowerManager", root);
        manager.gameObject.AddComponent<UIWidget>();
        TowerManagerView managerView = SceneKit.Add<TowerManagerView>("TowerManagerView", manager.transform);
        // Buffs are numbered from 1 (Buff1 to Buff3), mods and upgrades from 0 (TowerMod_0 to
        // TowerMod_4).
        Set(managerView, "buffsOnTower", new[] { 1, 2, 3 }.Select(i => SceneKit.Add<BuffOnTowerView>("Buff" + i, managerView.transform)).ToArray());
        Set(managerView, "modsInTower", Enumerable.Range(0, 5).Select(i => SceneKit.Add<ApplyedTowerModuleView>("TowerMod_" + i, managerView.transform)).ToArray());
        Set(managerView, "upgradesWithMod", Enumerable.Range(0, 5).Select(i => SceneKit.Add<UpgradeTowerWithModuleView>("UpgradeWithMod_" + i, managerView.transform)).ToList());
        Set(manager, "view", managerView);
        SceneKit.Fill(manager);
        // The sell block (a widget holding the refund label) moves up when buff icons show.
        Transform sellBlock = SceneKit.Add<UIWidget>("SellBlock", managerView.transform).transform;
        // The refund label, read after Fill, moves under the sell block; false keeps its local
        // position relative to the new parent.
        Get<UILabel>(managerView, "sellCostLabel").transform.SetParent(sellBlock, false);
        Button("SellButton", manager.SellClick, sellBlock);
        // The five mod upgrades plus upgradeWithoutMods, which is only produced by Fill. Each
        // lambda captures its own loop variable, so the third button passes the third view.
        foreach (UpgradeTowerWithModuleView upgrade in Get<List<UpgradeTowerWithModuleView>>(managerView, "upgradesWithMod")
            .Append(Get<UpgradeTowerWithModuleView>(managerView, "upgradeWithoutMods")))
            upgrade.gameObject.AddComponent<SimpleButton>().onClick.Add(new EventDelegate(() => managerView.UpgradeClick(upgrade)));
        Get<ConsumableBuffButton>(managerView, "consumableButton").gameObject.AddComponent<SimpleButton>().onClick.Add(new EventDelegate(manager.UseConsumableBuff));

        EndGamePresenter endGame = SceneKit.Add<EndGamePresenter>("EndGamePresenter", root);
        SceneKit.Add<LoadingPanelView>("LoadingPanelView", root);

        GameSceneButtons buttons = Add<GameSceneButtons>("GameSceneButtons", root);
        BattleTutorial tutorial = Add<BattleTutorial>("BattleTutorial", root);
        // Tutorial and buttons point at each other: the tutorial's link is set before its Fill,
        // the buttons' link after it.
        Set(tutorial, "gsb", buttons);
        SceneKit.Fill(tutorial);
        Set(buttons, "battleTutorial", tutorial);
        KnowledgePanel encyclopedia = Add<KnowledgePanel>("Encyclopedia", root);
        // Each name is the menu's object name, the panel field it goes into and its group's
        // prefix.
        foreach (string field in new[] { "modulesMenu", "towersMenu", "enemiesMenu" })
        {
            EncyclopediaRightMenu menu = Add<EncyclopediaRightMenu>(field, encyclopedia.transform);
            EncyclopediaGroup group = Add<EncyclopediaGroup>(field + "Group", menu.transform);
            Set(group, "childrens", new EncyclopediaMenuItem[0]);
            SceneKit.Fill(group);
            Set(menu, "groups", new[] { group });
            SceneKit.Fill(menu);
            Set(encyclopedia, field, menu);
        }
        SceneKit.Fill(encyclopedia);
        Set(buttons, "encyclopedia", encyclopedia);
        Set(buttons, "endGamePresenter", endGame);
        Set(buttons, "soulSprites", new[] { SceneKit.Add<UISprite>("Soul", buttons.transform) });
        buttons.UnitsMap = unitsMap;
        SceneKit.Fill(buttons);
        Button("NextWaveButton", buttons.ForceButtonClick, root);
        Button("PauseButton", buttons.PauseButtonClick, root);
        Button("SpeedButton", buttons.FastButtonClick, root);
        // The skill's animator carries the button's collider; NGUI sends clicks only to an enabled collider.
        Get<Animator>(buttons, "skillAnimator").gameObject.AddComponent<BoxCollider>();
        // Read once after Fill; the lambda tests enabled at click time, so a click while the
        // collider is off does nothing.
        Collider skillCollider = Get<Collider>(buttons, "skillCollider");
        Button("SkillButton", () => { if (skillCollider.enabled) buttons.ActivateSkill(); }, root);
        Button("MainMenuButton", buttons.MainMenuButtonClick, root);
        Button("RestartButton", buttons.RestartButtonClick, root);

        // Configure finds its targets by searching under root, so it runs after everything above
        // exists.
        BattleServicePanels.Configure(root);
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // For a type every GameObject already has, such as Transform, the existing component is
        // returned.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Button(string name, EventDelegate.Callback call, Transform parent)
    {
        SceneKit.Add<SimpleButton>(name, parent).onClick.Add(new EventDelegate(call));
    }

    /// <summary>A component whose links are all prefabs: its filled children are kept under an inactive holder.</summary>
    static void Hold(Component c)
    {
        // The holder is itself a child of c, hence the check that skips it.
        Transform holder = Add<Transform>("Prefabs", c.transform);
        holder.gameObject.SetActive(false);
        foreach (Transform child in c.transform)
            if (child != holder) child.SetParent(holder, false);
    }

    static void Set(object target, string field, object value)
    {
        // An unknown field name makes GetField return null, and the call then throws a
        // NullReferenceException.
        target.GetType().GetField(field, Fields).SetValue(target, value);
    }

    static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, Fields).GetValue(target);
    }
}
