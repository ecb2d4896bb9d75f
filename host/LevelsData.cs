/*
 * Builds one layout, one wave set and one race entry for every mission in GameData.Missions, plus
 * the shared map prefabs those layouts name by object name. Create clears every list before
 * filling it, so a second call rebuilds the lists instead of appending to them. It then makes the
 * prefabs and the two unit stats, and walks the missions in order, so Levels, Waves and the Terran
 * and Zerg lists follow mission order. GameData.Missions and GameData.Elements must already exist,
 * which GameData.Create ensures by running CreateAssets first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>The levels' layouts (LevelData) and waves (WaveItemObject), one a mission.</summary>
public static class LevelsData
{
    public static List<LevelData> Levels = new List<LevelData>();
    public static List<WaveItemObject> Waves = new List<WaveItemObject>();
    public static List<UnitStats> Units = new List<UnitStats>();
    /// <summary>RacialMapCustomizer's race rules a level: zerg levels in Zerg, the others in Terran.</summary>
    public static List<TerranLevelData> Terran = new List<TerranLevelData>();
    public static List<ZergLevelData> Zerg = new List<ZergLevelData>();

    /// <summary>The map-only prefabs the layouts name, kept under an inactive holder.</summary>
    public static List<GameObject> MapPrefabs = new List<GameObject>();
    public static List<GameObject> PathPrefabs = new List<GameObject>();
    public static PathPoint DopPathPoint;
    public static DropArea DropArea;

    public static void Create()
    {
        Levels.Clear();
        Waves.Clear();
        Units.Clear();
        Terran.Clear();
        Zerg.Clear();
        MapPrefabs.Clear();
        PathPrefabs.Clear();
        CreatePrefabs();
        // The units must exist before the loop, because WavesOf reads Units[0] and the loop passes
        // Units[1] as the big unit.
        Units.Add(Unit("Unit_Marine", ModelEnum.TerranMarine, 4f, 40f, 5, 0));
        Units.Add(Unit("Unit_Shielded", ModelEnum.TerranBigMarine, 3f, 60f, 8, 2));
        foreach (Mission mission in GameData.Missions)
        {
            Levels.Add(Layout(mission.LevelName));
            // Only the mission whose Level equals the mission count gets the shielded unit. With
            // 40 missions, Level 40 gets Units[1] and levels 1 to 39 get Units[0].
            Waves.Add(WavesOf(mission.LevelName, mission.Level == GameData.Missions.Count ? Units[1] : Units[0]));
            // GameData gives levelRace Zerg to levels 11 to 20. Those missions go to Zerg with the
            // debuff list, and every other mission goes to Terran.
            if (mission.levelRace == MapRaceType.Zerg)
                Zerg.Add(new ZergLevelData { LevelId = mission.LevelName, data = ZergDebuffs() });
            else
                Terran.Add(new TerranLevelData { LevelId = mission.LevelName });
        }
    }

    static void CreatePrefabs()
    {
        Transform holder = new GameObject("LevelPrefabs").transform;
        // The holder is inactive, so every prefab under it stays inactive in the hierarchy and its
        // components do not run in the open scene.
        holder.gameObject.SetActive(false);
        // DontDestroyOnLoad only works on a root object, and the holder has no parent.
        Object.DontDestroyOnLoad(holder.gameObject);

        // Layouts name these path points by object name in their basePath and exitPath lists.
        foreach (string name in new[] { "PointOfPath_upSpawn", "PointOfPath", "PointOfPath_down" })
            PathPrefabs.Add(Child(name, holder).gameObject);

        // The core: souls wait here for a unit to carry them off.
        Transform core = Child("Core", holder);
        // Ten souls sit under the core, each with a 3 by 2 by 3 trigger box assigned to its
        // BoxCollider field.
        for (int i = 0; i < 10; i++)
        {
            SoulAI soul = Child("Soul", core).gameObject.AddComponent<SoulAI>();
            BoxCollider area = soul.gameObject.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = new Vector3(3, 2, 3);
            // Set looks only for non-public instance fields, so a public field of that name would
            // not be found and the call would throw.
            Set(soul, "BoxCollider", area);
            Set(soul, "watcher", soul.gameObject.AddComponent<Watcher>());
            SceneKit.Fill(soul, 0);
        }
        MapPrefabs.Add(core.gameObject);

        // The exit: a unit carrying souls that reaches it leaves the map with them.
        Transform exit = Child("Exit", holder);
        SphereCollider exitArea = exit.gameObject.AddComponent<SphereCollider>();
        exitArea.isTrigger = true;
        exitArea.radius = 2;
        exit.gameObject.AddComponent<Watcher>();
        exit.gameObject.AddComponent<EnemyWatcher>();
        MapPrefabs.Add(exit.gameObject);

        DopPathPoint = Child("PathPoint", holder).gameObject.AddComponent<PathPoint>();

        DropArea = Child("DropArea", holder).gameObject.AddComponent<DropArea>();
        // This matches the 4 by 1 by 4 size that Plot gives each drop area in the layouts.
        DropArea.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
        DropArea.gameObject.AddComponent<NavMeshObstacle>();
        DropArea.ps = Child("ps", DropArea.transform).gameObject;
        DropArea.sprites = new[] { Child("sprite0", DropArea.transform).gameObject.AddComponent<SpriteRenderer>(),
            Child("sprite1", DropArea.transform).gameObject.AddComponent<SpriteRenderer>() };
    }

    static void Set(Object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    static Transform Child(string name, Transform parent)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    static UnitStats Unit(string name, ModelEnum model, float speed, float hp, int energy, int shield)
    {
        UnitStats stats = ScriptableObject.CreateInstance<UnitStats>();
        stats.name = name;
        // Every unit takes the first element, GameData.Elements[0], which is built from the first
        // ElementType value.
        stats.SetStats(speed, hp, energy, model, GameData.Elements[0], default(ArmorType), shield);
        return stats;
    }

    static ObjectItem Item(string name, float x, float z)
    {
        // Each id is set to -1, and scale is identity, so placed objects keep their prefab size.
        return new ObjectItem { objectName = name, position = new Vector3(x, 0, z), rotation = Quaternion.identity, scale = Vector3.one,
            myId = -1, dopId = -1, dopId2 = -1 };
    }

    static DopPathPoint Node(string name, float x, float z, PathPointType type, params string[] next)
    {
        return new DopPathPoint { name = name, position = new Vector3(x, 0, z), rotation = Quaternion.identity, type = type,
            dopPathPoints = new List<string>(next) };
    }

    static DropAreaData Plot(short id, string point, float x, float z)
    {
        // The object name joins a fixed prefix to the id. For example, id 3 gives "DropArea_3".
        return new DropAreaData { id = id, objectName = "DropArea_" + id, point = point, position = new Vector3(x, 0, z), size = new Vector3(4, 1, 4) };
    }

    /// <summary>
    /// One path from the spawn (z 40) to the core (z 0) and back; the extra path forks round the
    /// two plots on the way, so building on both would cut the core off.
    /// </summary>
    static LevelData Layout(string id)
    {
        LevelData level = ScriptableObject.CreateInstance<LevelData>();
        level.name = id;
        level.data = new ObjectListItem
        {
            StringId = id,
            items = new List<ObjectItem> { Item("Core", 0, 0), Item("Exit", 0, 40) },
            paths = new List<PathObjectItem> { new PathObjectItem {
                // The exit path is the base path reversed: units walk from the spawn at z 40 down
                // to the core at z 0, then back up.
                basePath = new List<ObjectItem> { Item("PointOfPath_upSpawn", 0, 40), Item("PointOfPath", 0, 20), Item("PointOfPath_down", 0, 0) },
                exitPath = new List<ObjectItem> { Item("PointOfPath_down", 0, 0), Item("PointOfPath", 0, 20), Item("PointOfPath_upSpawn", 0, 40) } } },
            dopPaths = new List<DopPathPoint> {
                Node("sP0", 0, 40, PathPointType.START_POINT, "sP00", "sP01", "sP02"),
                Node("sP00", -4, 20, PathPointType.NONE, "sP000"),
                Node("sP01", 4, 20, PathPointType.NONE, "sP000"),
                Node("sP000", 0, 0, PathPointType.BASE_POINT),
                Node("sP02", 0, 42, PathPointType.FINISH_POINT) },
            dropAreas = new List<DropAreaData> { Plot(1, "sP00", -4, 20), Plot(2, "sP01", 4, 20), Plot(3, "", -8, 10), Plot(4, "", 8, 30) }
        };
        // The first plot point is sP00 at x -4 and the second is sP01 at x 4. Plots 3 and 4 have
        // an empty point, so they lie on no extra path.
        level.data.SetCamera(new Vector4(-30, 30, 50, -10), new Vector3(0, 40, 10), Quaternion.Euler(60, 0, 0), new Vector2(20, 42));
        return level;
    }

    /// <summary>A zerg map's debuffs, one a wave: slower towers, shorter range, then no energy for a while.</summary>
    static List<ZergDebuffDate> ZergDebuffs()
    {
        return new List<ZergDebuffDate> {
            new ZergDebuffDate { level = 1, debuffType = ZergGlobalDebuffType.Speed, duration = 8 },
            new ZergDebuffDate { level = 2, debuffType = ZergGlobalDebuffType.Range, duration = 8 },
            new ZergDebuffDate { level = 3, debuffType = ZergGlobalDebuffType.Energy, duration = 8 } };
    }

    /// <summary>
    /// Three waves on path 0: marines, then a big unit among them, then more of both. The big unit is the shielded one on the
    /// last mission (the final level, whose tower alone hits over a shield's 150), a marine on the others.
    /// </summary>
    static WaveItemObject WavesOf(string id, UnitStats big)
    {
        WaveItemObject waves = ScriptableObject.CreateInstance<WaveItemObject>();
        waves.name = id;
        waves.StringId = id;
        // The waves use timeBefore values of 5, 10 and 10. Every wave spawns on path 0, the
        // layout's only entry in paths.
        waves.WaveList.Add(Wave(5, Units[0], Units[0], Units[0]));
        waves.WaveList.Add(Wave(10, Units[0], big, Units[0], Units[0]));
        waves.WaveList.Add(Wave(10, big, Units[0], null, big, Units[0]));
        return waves;
    }

    static SpawnManager.WaveItem Wave(float timeBefore, params UnitStats[] units)
    {
        // The units array is copied into a new list, so each SpawnPointData holds its own list.
        return new SpawnManager.WaveItem
        {
            Time = new SpawnManager.SpawnTimeItem(timeBefore, 30),
            SpawnDatas = new List<SpawnManager.SpawnPointData> { new SpawnManager.SpawnPointData { Path = 0, Delay = 0, Units = new List<UnitStats>(units) } }
        };
    }
}
