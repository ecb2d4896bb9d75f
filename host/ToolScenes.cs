using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>Scenes for the tools: the AI player and balancer, the level editor, the test and trailer scripts.</summary>
public static class ToolScenes
{
    public const string ScriptsScene = "ToolScripts";
    public const string EditorScene = "LevelEditor";
    public const string AIPlayerScene = "AIPlayerBattle";
    public const string BalancerScene = "BalancerBattle";
    public const string RecorderScene = "TowerRecorder";
    public const string WaveCreatorScene = "WaveCreator";

    public static void Register()
    {
        Engine.AddScene(ScriptsScene, 10, BuildScripts);
        Engine.AddScene(EditorScene, 11, BuildEditor);
        Engine.AddScene(AIPlayerScene, 12, BuildAIPlayer);
        Engine.AddScene(BalancerScene, 13, BuildBalancer);
        Engine.AddScene(RecorderScene, 14, BuildRecorder);
        Engine.AddScene(WaveCreatorScene, 15, BuildWaveCreator);
    }

    /// <summary>The trailer, test and debug scripts, each on the objects it works with.</summary>
    static void BuildScripts()
    {
        Transform root = new GameObject(ScriptsScene).transform;

        // Trailer: P moves the zerg spawner, fades the stealth material in and starts the robots.
        var trailer = Add<FinalTrailerScene>("Trailer", root);
        var zerg = Add<Animation>("ZergSpawner", trailer.transform);
        zerg.AddClip(new AnimationClip(), "SpawnerMove_loop");
        zerg.AddClip(new AnimationClip(), "SpawnerIdle");
        Set(trailer, "zergAnim", zerg);
        Set(trailer, "zergTransform", zerg.transform);
        Set(trailer, "centerAnimator", new[] { Add<Animator>("RobotCenter", trailer.transform) });
        Set(trailer, "renderers", new Renderer[] { Add<MeshRenderer>("StealthBody", trailer.transform) });
        Set(trailer, "stelsMaterial", new Material(Shader.Find("Stealth")) { name = "Stealth" });
        Set(trailer, "normMaterial", new Material(Shader.Find("Standard")) { name = "Normal" });

        // Tower range test: a test unit walks back and forth through a tower's view; the tower notes the times.
        var basis = ScriptableObject.CreateInstance<Basis>();
        basis.name = basis.Name = "Blaster";
        basis.BaseRange = 2;
        basis.BaseRangeInc = new float[] { 1, 1, 1, 1, 1, 1, 1 };
        var relay = Add<ViewRelayForTestTower>("TowerView", root);
        relay.MyBasis = basis;
        Add<TestTower>("TestTower", root).Relays = new[] { relay };
        var walker = Add<TestNavigationCharacter>("TestUnit", root);
        walker.start = new GameObject("Start").transform;
        walker.start.SetParent(root, false);
        walker.start.position = walker.transform.position = new Vector3(-10, 0, 0);
        walker.end = new GameObject("End").transform;
        walker.end.SetParent(root, false);
        walker.end.position = new Vector3(10, 0, 0);
        walker.agent = walker.gameObject.AddComponent<NavMeshAgent>();
        walker.gameObject.AddComponent<SphereCollider>();
        walker.gameObject.AddComponent<BasicTarget>().EnabledToAttack = true;
        var sampler = walker.gameObject.AddComponent<UnitForTesting>();
        sampler.precision = 0.5f;
        sampler.Speed = 1;

        // First-person test rig and debug overlays.
        var look = Add<PlayerLookTestScript>("PlayerLook", root);
        look.speed = 2;
        look.gameObject.AddComponent<MouseLook>();
        look.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Add<CharacterMotor>("FPSPlayer", root).gameObject.AddComponent<FPSInputController>();
        Add<FPSDisplay>("FPSDisplay", root);
        Add<LagCreator>("LagCreator", root).Work = true;
        var presenter = Add<TDTestPresenter>("TDTest", root);
        Set(presenter, "labelHp", Add<UILabel>("HpLabel", presenter.transform));
        Set(presenter, "watcher", Add<Watcher>("Watcher", presenter.transform));

        // A missile flies into a robot: the hit splashes and damages the robot, which falls apart.
        var robot = Add<DestroyRobot>("Robot", root);
        robot.transform.position = new Vector3(20, 0, 10);
        robot.MaxPlayerhitpoints = 20;
        robot.therobot = robot.gameObject;
        robot.charcont = robot.gameObject.AddComponent<CharacterController>();
        robot.animator = Add<Animator>("RobotModel", robot.transform).gameObject;
        for (int i = 0; i < 2; i++)
        {
            var part = Add<Rigidbody>("Part" + i, robot.animator.transform);
            part.gameObject.AddComponent<BoxCollider>();
        }
        robot.explosion = Inactive("Explosion", robot.transform);
        robot.smokecolumn = Inactive("SmokeColumn", robot.transform);
        robot.explode = robot.gameObject.AddComponent<AudioSource>();
        var missile = Add<COLLISIONDETECT>("Missile", root);
        missile.transform.position = new Vector3(10, 0, 10);
        missile.gameObject.AddComponent<SphereCollider>();
        missile.gameObject.AddComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        missile.Missile = missile.gameObject;
        missile.bulletDamage = 25;
        missile.splash = Inactive("Splash", missile.transform);
        missile.hitsplash = missile.splash.AddComponent<ParticleSystem>();
        var fade = missile.splash.AddComponent<DESTROYObject>();
        fade.seconds = 1;
        fade.enabled = false;
    }

    /// <summary>The AI player, loaded beside the chosen mission's battle: it plays it from the recorded damage table.</summary>
    static void BuildAIPlayer()
    {
        var ai = new GameObject("AIPlayer").AddComponent<AIPlayer>();
        // Every level has the same layout here, so each gets the same table.
        ai.TowerDamageTextAssets = LevelsData.Levels.Select(x => DamageTable()).ToArray();
        ai.CurrentStrategy = Strategy();
        ai.TimeBetweenActions = 1;
        ai.IsActivated = true;
        // The damage overlay: cubes over each plot for the recorded damage of all waves by both tower types.
        ai.gameObject.AddComponent<TowerEvaluator>().data = new TowerLevelData(DamageTable());
        var overlay = ai.gameObject.AddComponent<MapDataVisualizer>();
        overlay.Types = Strategy().TowersToUse;
        overlay.WaveOption = -1;
        overlay.ShowDamageOutput = true;
        overlay.RefreshRate = 30;
        overlay.scale = 5;
        overlay.Colors = new[] { Color.green, Color.red };
    }

    /// <summary>
    /// The balancer, loaded with the chosen mission (before its battle) and kept across its loads: once the battle is loaded its
    /// starting balance makes each wave of packs of that wave's units, it plays the level as the AI player does and, at
    /// the end, makes the waves harder or easier and plays the level again.
    /// </summary>
    static void BuildBalancer()
    {
        var balancer = new GameObject("AIBalancer").AddComponent<AIBalancer>();
        SceneManager.sceneLoaded += (scene, mode) => balancer.IsActivated |= scene.name != BalancerScene;
        var evaluator = balancer.gameObject.AddComponent<TowerEvaluator>();
        evaluator.data = new TowerLevelData();
        evaluator.TowerTypesToBalance = new[] { TowerType.Default, TowerType.Gauss };
        balancer.TowersData = DamageTable();
        balancer.CurrentStrategy = Strategy();
        balancer.startingBalance = ScriptableObject.CreateInstance<StartingBalance>();
        balancer.startingBalance.Waves = LevelsData.Waves.Find(x => x.StringId == DataHolder.Link.StringId).WaveList.Select(wave =>
            new StartingBalance.WaveBalance { Spawns = wave.SpawnDatas.Select(spawn => new StartingBalance.SpawnBalance { SpawnId = spawn.Path,
                Packs = new List<StartingBalance.PackShare> { new StartingBalance.PackShare { Percentage = 1,
                    Pack = new UnitPack { Units = spawn.Units.Where(x => x != null).ToList() } } } }).ToList() }).ToList();
        balancer.MaxWaveLength = 12;
        balancer.MaxError = 0.2f;
        balancer.SpawnDiversity = 2;
        balancer.MaxCreepDownDecrease = 0.5f;
        balancer.MinChange = 0.5f;
        balancer.MaxChange = 2;
        balancer.TimeBeforeFirstWave = 5;
        balancer.TimeBeforeWave = 10;
        balancer.MaxFullCycle = 2;
        balancer.TimeBetweenActions = 1;
    }

    /// <summary>
    /// The damage recorder, loaded beside a battle: on the balancer's object (left off, it only marks each spawned unit with its
    /// wave and spawn), it builds both tower types on every plot and records their damage per plot, wave and spawn.
    /// </summary>
    static void BuildRecorder()
    {
        var evaluator = new GameObject("AIBalancer").AddComponent<AIBalancer>().gameObject.AddComponent<TowerEvaluator>();
        evaluator.data = new TowerLevelData();
        evaluator.TowerTypesToBalance = new[] { TowerType.Default, TowerType.Gauss };
        evaluator.units = new List<UnitTarget>();
    }

    /// <summary>The wave creator: packs of 4 to 6 of the game's units, five waves growing by 1.3 to 1000 energy in all.</summary>
    static void BuildWaveCreator()
    {
        var creator = new GameObject("WaveCreator").AddComponent<WaveCreator>();
        creator.waveScriptableItem = ScriptableObject.CreateInstance<WaveItemObject>();
        Set(creator, "sourceUnitsData", LevelsData.Units.ToList());
        Set(creator, "minEnergyUnit", 5);
        Set(creator, "maxEnergyUnit", 8);
        Set(creator, "countNewPaks", 20);
        Set(creator, "EnergyForLevel", 1000);
    }

    /// <summary>The recorded damage rows (plot, wave, tower type, spawn, damage) shipped beside the game's data.</summary>
    static TextAsset DamageTable() => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "TowerDamage.csv")));

    /// <summary>Build plain and Gauss towers on every plot, two before any upgrade, levels at most one apart.</summary>
    static Strategy Strategy()
    {
        var strategy = ScriptableObject.CreateInstance<Strategy>();
        strategy.TowersToUse = new[] { TowerType.Default, TowerType.Gauss };
        strategy.MinTowersCount = 2;
        strategy.MaxLevelDifference = 1;
        strategy.type = global::Strategy.StrategyType.CurrentWave;
        strategy.Upgrades = new List<Strategy.MyUpgrade>();
        return strategy;
    }

    /// <summary>
    /// The level editor: a map laid out by hand from the loader's prefabs (core, exit, a path, an extra path forking
    /// round two plots, four plots, the camera) and the MapHolder that re-saves the first level's LevelData from it.
    /// </summary>
    static void BuildEditor()
    {
        Transform root = new GameObject(EditorScene).transform;
        var finder = Add<FindPrefabRoot>("FindPrefabRoot", root);
        finder.HighQualityPrefabs = LevelsData.MapPrefabs;
        // Longest names first: a saved object takes the first prefab whose name its own contains.
        finder.PathPrefabs = LevelsData.PathPrefabs.OrderByDescending(x => x.name.Length).ToList();
        finder.DopPathPointPrefab = LevelsData.DopPathPoint;
        finder.DropAreaPrefab = LevelsData.DropArea;
        finder.allObject = new List<Transform>();
        finder.allPaths = new List<MyPath>();
        finder.WhenceMap = Empty("Map", root);
        finder.WhencePath = Empty("Paths", root);
        finder.DopPathTarget = Empty("DopPaths", root);
        finder.WhenseDropZones = Empty("DropZones", root);

        Place("Core", LevelsData.MapPrefabs, finder.WhenceMap, 2, 4);
        Place("Exit", LevelsData.MapPrefabs, finder.WhenceMap, 2, 50).transform.localScale = new Vector3(2, 1, 2);
        var path = Add<MyPath>("Path", finder.WhencePath.transform);
        foreach (var (name, z) in new[] { ("PointOfPath_upSpawn", 50f), ("PointOfPath", 26f), ("PointOfPath_down", 4f) })
            path.BasePath.Add(Place(name, LevelsData.PathPrefabs, path.gameObject, 2, z).transform);
        foreach (var (name, z) in new[] { ("PointOfPath_down", 4f), ("PointOfPath", 26f), ("PointOfPath_upSpawn", 50f) })
            path.ExitPath.Add(Place(name, LevelsData.PathPrefabs, path.gameObject, 2, z).transform);

        PathPoint Node(float x, float z, PathPointType type)
        {
            PathPoint point = Place(LevelsData.DopPathPoint.name, new List<GameObject> { LevelsData.DopPathPoint.gameObject }, finder.DopPathTarget, x, z).GetComponent<PathPoint>();
            point.Type = type;
            point.listMovePoints = new List<PathPoint>();
            return point;
        }
        PathPoint start = Node(2, 50, PathPointType.START_POINT), left = Node(-3, 26, PathPointType.NONE),
            right = Node(7, 26, PathPointType.NONE), core = Node(2, 4, PathPointType.BASE_POINT), finish = Node(2, 53, PathPointType.FINISH_POINT);
        start.listMovePoints.AddRange(new[] { left, right, finish });
        left.AddPathPoint(core);
        right.AddPathPoint(core);

        foreach (var (id, point, x, z) in new[] { (1, left, -3f, 26f), (2, right, 7f, 26f), (3, null, -7f, 14f), (4, null, 11f, 36f), (5, null, 11f, 8f) })
        {
            DropArea area = Place(LevelsData.DropArea.name, new List<GameObject> { LevelsData.DropArea.gameObject }, finder.WhenseDropZones, x, z).GetComponent<DropArea>();
            area.name = "Plot" + id;
            area.id = (short)id;
            area.lockPathPoint = point;
        }

        finder.tCamera = Add<TouchCamera>("TouchCamera", root);
        finder.tCamera.camera1 = finder.tCamera.gameObject.AddComponent<Camera>();
        finder.tCamera.LeftPoint = -25;
        finder.tCamera.RightPoint = 25;
        finder.tCamera.TopPoint = 55;
        finder.tCamera.BotPoint = -5;
        finder.tCamera.CameraRange = new Vector2(22, 40);
        finder.tCamera.transform.position = new Vector3(2, 35, 12);
        finder.tCamera.transform.rotation = Quaternion.Euler(55, 0, 0);

        var holder = Add<MapHolder>("MapHolder", root);
        Set(holder, "finder", finder);
        holder.LevelObject = LevelsData.Levels[0];
        holder.StringId = holder.LevelObject.data.StringId;
    }

    /// <summary>A copy of the named prefab placed under parent, named as the editor names copies.</summary>
    static GameObject Place(string prefab, List<GameObject> prefabs, GameObject parent, float x, float z)
    {
        GameObject copy = UnityEngine.Object.Instantiate(prefabs.Find(p => p.name == prefab), new Vector3(x, 0, z), Quaternion.identity, parent.transform);
        copy.name = prefab + " (" + parent.transform.childCount + ")";
        return copy;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static GameObject Empty(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Inactive(string name, Transform parent)
    {
        var go = Empty(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>What the inspector set on a serialized private field.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
