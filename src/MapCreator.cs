/*
 * Awake picks the level data whose StringId matches the current mission and builds the scene from
 * it in a fixed order: map objects, paths, extra path nodes, drop zones, then the camera. Drop
 * zones come after the extra path nodes because they look their lock node up in dopPoints, which
 * CreateDopPaths fills. The data field carries the chosen level from Awake to Start, and Start
 * sends the loading and game start messages only when a level was found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Builds the chosen mission's level back from the LevelData that MapHolder saved: map objects,
/// paths, extra paths, drop zones and camera, then hands the mission's data to the battle and
/// starts it. The layout is built in Awake, so it stands before any Start runs.
/// </summary>
public class MapCreator : MonoBehaviour
{
    /// <summary>
    /// Matched by data.StringId against the mission's StringId; when several match, List.Find
    /// returns the first.
    /// </summary>
    [SerializeField] private List<LevelData> levels = new List<LevelData>();
    /// <summary>
    /// Looked up by prefab name against the saved objectName; the first prefab with that name is
    /// used.
    /// </summary>
    [SerializeField] private List<GameObject> prefabs = new List<GameObject>();
    [SerializeField] private List<GameObject> pathPrefabs = new List<GameObject>();
    [SerializeField] private PathPoint dopPathPointPrefab;
    [SerializeField] private DropArea dropAreaPrefab;

    [SerializeField] private SpawnManager spawnManager;
    [SerializeField] private DropZonesController dropZones;
    [SerializeField] private TouchCamera tCamera;

    [SerializeField] private Transform whenceMap;
    [SerializeField] private Transform whencePath;
    [SerializeField] private Transform dopPathTarget;

    /// <summary>
    /// Stays null when Awake returns early, which makes Start skip every broadcast.
    /// </summary>
    private ObjectListItem data;
    /// <summary>
    /// Extra path nodes keyed by their saved name; a repeated name maps to the last node placed
    /// with it.
    /// </summary>
    private Dictionary<string, PathPoint> dopPoints = new Dictionary<string, PathPoint>();

    private void Awake()
    {
        if (DataHolder.Link == null || DataHolder.Link.mission == null)
        {
            Debug.LogError("MapCreator: no mission");
            return;
        }

        // The null-conditional gives null when no level matches, so the check below catches both a
        // missing entry and missing data.
        data = levels.Find(x => x.data.StringId == DataHolder.Link.StringId)?.data;
        if (data == null)
        {
            Debug.LogError("MapCreator: no level data for " + DataHolder.Link.StringId);
            return;
        }

        // CreateDropZones must follow CreateDopPaths, or every drop zone would find an empty
        // dopPoints and get no lock node.
        CreateMap();
        CreatePaths();
        CreateDopPaths();
        CreateDropZones();
        SetCamera();
    }

    /// <summary>
    /// Tells the battle that each part is ready, then gives it the mission's data and starts it:
    /// energy and souls are set and the pool knows the mission before the first wave is planned.
    /// </summary>
    private void Start()
    {
        // No level was built, so nothing is reported as loaded and the battle is not started.
        if (data == null)
            return;

        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.Map, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.Core, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.Path, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.DopPath, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.DropZones, MessengerMode.DONT_REQUIRE_LISTENER);

        Messenger<List<Prototype>>.Broadcast("prototype_ready", DataHolder.Link.prototypes, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<int>.Broadcast("set_start_energy", DataHolder.Link.GetStartEnergy, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<int>.Broadcast("set_max_soul", DataHolder.Link.GetMaxSoul, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<LOADING_ITEMS>.Broadcast("item_is_loaded", LOADING_ITEMS.GAME_DATA_PARSED, MessengerMode.DONT_REQUIRE_LISTENER);

        Messenger.Broadcast("game_start", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("hide_loading_view", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Logs and returns null when no prefab has the saved name; each caller skips a null result, so
    /// that object is simply left out.
    /// </summary>
    private GameObject Create(List<GameObject> from, ObjectItem item, Transform parent)
    {
        GameObject prefab = from.Find(x => x.name == item.objectName);
        if (prefab == null)
        {
            Debug.LogError("MapCreator: no prefab " + item.objectName);
            return null;
        }

        // The position and rotation are world values, and the parent only groups the object.
        GameObject obj = Instantiate(prefab, item.position, item.rotation, parent);
        // Named as saved, so MapHolder finds it again and scripts that look objects up by name do.
        obj.name = item.objectName;
        return obj;
    }

    private void CreateMap()
    {
        foreach (ObjectItem item in data.items)
        {
            GameObject obj = Create(prefabs, item, whenceMap);
            if (obj == null)
                continue;

            // Only map objects get their saved scale; path points and drop areas keep the prefab's
            // scale.
            obj.transform.localScale = item.scale;

            // Ids are copied in this first pass so that the second pass can find link ends by id.
            ProtosTeleport teleport = obj.GetComponent<ProtosTeleport>();
            if (teleport != null)
            {
                teleport.MyId = item.myId;
                teleport.DopId = item.dopId;
            }

            TpDublicator dublicator = obj.GetComponent<TpDublicator>();
            if (dublicator != null)
            {
                dublicator.MyId = item.myId;
                dublicator.DopId1 = item.dopId;
                dublicator.DopId2 = item.dopId2;
            }
        }

        // Link ends are joined once every teleport has its id, as MapHolder read them.
        foreach (ProtosTeleport teleport in whenceMap.GetComponentsInChildren<ProtosTeleport>())
        {
            if (teleport.link != null)
                teleport.link.endTransform = FindTeleport(teleport.DopId);
        }

        foreach (TpDublicator dublicator in whenceMap.GetComponentsInChildren<TpDublicator>())
        {
            // Both links are needed: link 0 goes to DopId1 and link 1 to DopId2.
            if (dublicator.link != null && dublicator.link.Length > 1)
            {
                dublicator.link[0].endTransform = FindTeleport(dublicator.DopId1);
                dublicator.link[1].endTransform = FindTeleport(dublicator.DopId2);
            }
        }
    }

    /// <summary>
    /// A negative id means no link and gives null; otherwise the first teleport under whenceMap
    /// with that MyId wins, and an id with no teleport also gives null.
    /// </summary>
    private Transform FindTeleport(int id)
    {
        if (id < 0)
            return null;

        foreach (ProtosTeleport teleport in whenceMap.GetComponentsInChildren<ProtosTeleport>())
        {
            if (teleport.MyId == id)
                return teleport.transform;
        }
        return null;
    }

    private void CreatePaths()
    {
        foreach (PathObjectItem item in data.paths)
        {
            // SetParent with false keeps the zero local position, so the path object sits at the
            // whencePath origin while its points keep their saved world positions.
            MyPath path = new GameObject("Path").AddComponent<MyPath>();
            path.transform.SetParent(whencePath, false);

            foreach (ObjectItem point in item.basePath)
            {
                // A point with no prefab is dropped, so the path joins its neighbours directly.
                GameObject obj = Create(pathPrefabs, point, path.transform);
                if (obj != null)
                    path.BasePath.Add(obj.transform);
            }

            foreach (ObjectItem point in item.exitPath)
            {
                GameObject obj = Create(pathPrefabs, point, path.transform);
                if (obj != null)
                    path.ExitPath.Add(obj.transform);
            }

            // The spawn manager gets the paths in the order they were saved.
            spawnManager.path.Add(path);
        }
    }

    /// <summary>
    /// Every node is placed first, then joined to the nodes it leads to by the names MapHolder gave
    /// them.
    /// </summary>
    private void CreateDopPaths()
    {
        foreach (DopPathPoint item in data.dopPaths)
        {
            PathPoint point = Instantiate(dopPathPointPrefab, item.position, item.rotation, dopPathTarget);
            point.name = item.name;
            point.Type = item.type;
            // Links that come with the prefab are cleared, so each node ends up with only the
            // saved links.
            point.listMovePoints.Clear();
            dopPoints[item.name] = point;
        }

        foreach (DopPathPoint item in data.dopPaths)
        {
            foreach (string next in item.dopPathPoints)
            {
                // A link to a name that no saved node has is skipped.
                if (dopPoints.ContainsKey(next))
                    dopPoints[item.name].AddPathPoint(dopPoints[next]);
            }
        }
    }

    private void CreateDropZones()
    {
        foreach (DropAreaData item in data.dropAreas)
        {
            // Drop areas are placed without rotation; only their position is saved.
            DropArea drop = Instantiate(dropAreaPrefab, item.position, Quaternion.identity, dropZones.transform);
            drop.name = item.objectName;
            drop.id = item.id;

            PathPoint point;
            // An empty or unknown node name leaves lockPathPoint as the prefab set it.
            if (!string.IsNullOrEmpty(item.point) && dopPoints.TryGetValue(item.point, out point))
                drop.lockPathPoint = point;

            // The saved size is applied only when the prefab has a NavMeshObstacle.
            NavMeshObstacle obstacle = drop.GetComponent<NavMeshObstacle>();
            if (obstacle != null)
                obstacle.size = item.size;

            dropZones.dropAreaList.Add(drop);
        }
    }

    /// <summary>
    /// The bounds vector holds left, right, top and bottom in x, y, z and w, as MapHolder packed it.
    /// </summary>
    private void SetCamera()
    {
        // With no camera assigned, the saved camera data is ignored.
        if (tCamera == null)
            return;

        tCamera.LeftPoint = data.touchCamearaData.x;
        tCamera.RightPoint = data.touchCamearaData.y;
        tCamera.TopPoint = data.touchCamearaData.z;
        tCamera.BotPoint = data.touchCamearaData.w;
        tCamera.transform.position = data.touchCameraPosition;
        tCamera.transform.rotation = data.touchCameraRotation;
        tCamera.CameraRange = data.touchCameraRange;
        // Called last, after the bounds, pose and range are set.
        tCamera.StartUp();
    }
}
