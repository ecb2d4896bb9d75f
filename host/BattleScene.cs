using System.Reflection;
using UnityEngine;

/// <summary>The battle scenes, one a race: the map loader and the battle's managers, views and buttons.</summary>
public static class BattleScene
{
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Build(MapRaceType race)
    {
        Transform root = new GameObject("BattleScene").transform;
        GameObject unitsMap = new GameObject("UnitsMap");
        TouchCamera camera = SceneKit.Add<TouchCamera>("Camera");

        UnitPoolSpawner pool = SceneKit.Add<UnitPoolSpawner>("UnitPoolSpawner", root);
        pool.UnitsMap = unitsMap;
        pool.Unit = pool.UnitSimply = Prefabs.Unit();
        SpawnManager spawner = SceneKit.Add<SpawnManager>("SpawnManager", root);
        spawner.PoolSpawner = pool;
        spawner.LevelsData.AddRange(LevelsData.Waves);
        DropZonesController dropZones = SceneKit.Add<DropZonesController>("DropZones", root);

        MapCreator map = new GameObject("MapCreator").AddComponent<MapCreator>();
        Set(map, "levels", LevelsData.Levels);
        Set(map, "prefabs", LevelsData.MapPrefabs);
        Set(map, "pathPrefabs", LevelsData.PathPrefabs);
        Set(map, "dopPathPointPrefab", LevelsData.DopPathPoint);
        Set(map, "dropAreaPrefab", LevelsData.DropArea);
        Set(map, "spawnManager", spawner);
        Set(map, "dropZones", dropZones);
        Set(map, "tCamera", camera);
        Set(map, "whenceMap", Child("Map", map.transform));
        Set(map, "whencePath", Child("Paths", map.transform));
        Set(map, "dopPathTarget", Child("MainPathPoint", map.transform));

        SceneKit.Add<GlobalEnemyWatcher>("GlobalEnemyWatcher", root);
        SceneKit.Add<EnergyGenerator>("EnergyGenerator", root);
        SceneKit.Add<EnergyGeneratorView>("EnergyGeneratorView", root);
        SceneKit.Add<EffectsVisualManager>("EffectsVisualManager", root);
        RacialMapCustomizer customizer = SceneKit.Add<RacialMapCustomizer>("RacialMapCustomizer", root);
        Set(customizer, "spawner", spawner);

        TowerCreatorView creatorView = SceneKit.Add<TowerCreatorView>("TowerCreatorView", root);
        TowerCreator creator = new GameObject("TowerCreator").AddComponent<TowerCreator>();
        creator.transform.SetParent(root, false);
        Set(creator, "view", creatorView);
        Set(creator, "UnitsMap", unitsMap);
        Set(creator, "StartTowerPrefab", Prefabs.Tower("BaseBasis"));
        SceneKit.Fill(creator);
        TowerManagerView managerView = SceneKit.Add<TowerManagerView>("TowerManagerView", root);
        TowerManager manager = new GameObject("TowerManager").AddComponent<TowerManager>();
        manager.transform.SetParent(root, false);
        Set(manager, "view", managerView);
        SceneKit.Fill(manager);

        EndGamePresenter endGame = SceneKit.Add<EndGamePresenter>("EndGamePresenter", root);
        SceneKit.Add<LoadingPanelView>("LoadingPanelView", root);
        GameSceneButtons buttons = new GameObject("GameSceneButtons").AddComponent<GameSceneButtons>();
        buttons.transform.SetParent(root, false);
        Set(buttons, "endGamePresenter", endGame);
        buttons.UnitsMap = unitsMap;
        SceneKit.Fill(buttons);
        Set(buttons, "soulSprites", new[] { SceneKit.Add<UISprite>("Soul", buttons.transform) });
        Button("NextWaveButton", buttons.ForceButtonClick, root);
        Button("PauseButton", buttons.PauseButtonClick, root);
        Button("SpeedButton", buttons.FastButtonClick, root);
        Button("SkillButton", buttons.ActivateSkill, root);
        Button("MainMenuButton", buttons.MainMenuButtonClick, root);
        Button("RestartButton", buttons.RestartButtonClick, root);

        BattleServicePanels.Configure(root);
    }

    static void Button(string name, EventDelegate.Callback call, Transform parent)
    {
        SceneKit.Add<SimpleButton>(name, parent).onClick.Add(new EventDelegate(call));
    }

    static Transform Child(string name, Transform parent)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, Private).SetValue(target, value);
    }
}
