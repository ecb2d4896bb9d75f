/*
 * Lets the player build towers on drop areas. It keeps each free drop area marked available only
 * when every start point can still reach a base point and a finish point through the path graph.
 * Messenger events drive it: Awake registers the listeners and OnDestroy removes them. Start
 * gathers the path graph under the "MainPathPoint" object. TakePrototype stores the buildable
 * prototypes and initializes the view. A drop-area click toggles the selection and shows the card
 * view. A card click arrives through OnTowerViewClick and goes to BuildTower, which spends energy
 * and places the tower on the selected area.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TowerCreator : MonoBehaviour, ITowerCreator
{
    private const string TAG = "TowerCreator";

    [SerializeField] private TowerCreatorView view;
    [SerializeField] private DropArea defaultDropArea;
    [SerializeField] private GameObject StartTowerPrefab;
    private DropArea activDropArea;
    [SerializeField] private GameObject UnitsMap;

    [SerializeField] private List<Prototype> prototypeList = new List<Prototype>();

    public List<PathPoint> startPoints = new List<PathPoint>();
    public List<PathPoint> basePoints = new List<PathPoint>();
    private List<PathPoint> allPoints = new List<PathPoint>();
    private List<PathPoint> PathPointList = new List<PathPoint>();

    private void Awake()
    {
        List<Combo> combos = ComboResolver.Link.Combos;
        Messenger<DropArea>.AddListener("drop_area_click", DropAreaClick);
        Messenger.AddListener("build_tower_on_path", CheckDropAreas);
        Messenger<TowerBase>.AddListener("tower_click", TowerClick);
        Messenger<float>.AddListener("energy_updated", EnergyUpdated);
        Messenger<List<Prototype>>.AddListener("prototype_ready", TakePrototype);
        Messenger<int, int>.AddListener("end_game_event", EndGame);

        // Emptied before Start's ReadAllPoint fills it.
        allPoints.Clear();
    }

    private void EndGame(int arg1, int arg2)
    {
        view.Hide();
    }

    private void TakePrototype(List<Prototype> list)
    {
        if (view == null)
        {
            // Fallback lookup by object name when no view was assigned.
            view = GameObject.Find("TowerCreatorView").GetComponent<TowerCreatorView>();
        }
        // A new list, so later changes to the sender's list don't affect this one; the Prototype
        // objects themselves are shared, so the ids set below are written onto them.
        prototypeList = new List<Prototype>(list);
        if (view != null)
        {
            foreach (Prototype prototype in prototypeList)
            {
                // Ids come from the asset names; BuildTower matches the clicked card's id against
                // these.
                prototype.PrototypeId = prototype.name;
            }
            view.InitView(this, prototypeList);
            view.Hide();
        }
    }

    private void EnergyUpdated(float energy)
    {
        // Refreshes which cards are clickable for the new energy amount, but only while the view
        // is shown.
        if (view.IsShow)
        {
            view.Activate();
        }

    }

    private void Start()
    {
        ReadAllPoint();
    }

    private void DropAreaClick(DropArea drop)
    {
        // Clicking the selected area again, the default area, or null clears the selection;
        // TowerClick passes null and BuildTower passes the default area.
        if (activDropArea == drop || drop == defaultDropArea || drop == null)
        {
            activDropArea = null;
            view.Hide();
        }
        else
        {
            activDropArea = drop;
             view.Activate();
            view.Show(drop.transform.position);
        }
        // Restyles every area, not just the clicked one.
        SetSelectDropArea(activDropArea);
    }

    private void SetSelectDropArea(DropArea selectDrop)
    {
        foreach (DropArea drop in DropZonesController.Link.dropAreaList)
        {
            // An area that is selected but unavailable is shown as UNAVALEBLE, not SELECT.
            if (drop == selectDrop && drop.Availiable)
            {
                drop.SetVisibleState(DropAreaViewState.SELECT);
            }
            else if (drop.Availiable)
            {
                drop.SetVisibleState(DropAreaViewState.VISIBLE);
            }
            else
            {
                drop.SetVisibleState(DropAreaViewState.UNAVALEBLE);
            }
        }
    }

    public void CheckDropAreas()
    {
        foreach (DropArea drop in DropZonesController.Link.dropAreaList)
        {
            if (!drop.Busy)
            {
                // Each free area is marked Busy only for the length of the path check and then
                // released; areas already Busy are skipped and keep their Availiable value.
                drop.Busy = true;
                bool isCorrect = CheckCalculete();
                if (!isCorrect)
                {
                    drop.Availiable = false;
                }
                else
                {
                    drop.Availiable = true;
                }
                drop.Busy = false;
            }
            
            
        }
        // Broadcast once after all areas are checked, whether or not any listener exists.
        Messenger.Broadcast("reloadMovement", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Depth-first search toward a point of the given type. Visited marks are not cleared on
    /// backtracking, so each point is explored at most once per search, and busy points block the
    /// way. For example, with A→B→C where C is a base point, the search visits A, then B, then
    /// returns true at C.
    /// </summary>
    private bool CalculetePath(PathPoint point, PathPointType type)
    {
        if (point.IsVisited || point.IsBusy)
        {
            return false;
        }
        // Marked before the type test, so a target point also counts as visited.
        point.IsVisited = true;
        if (point.Type == type)
        {
            return true;
        }
        bool retVal = false;
        foreach (PathPoint p in point.MoveList)
        {
            if(p == null)
            {
                continue;
            }
            if (p.IsVisited)
            {
                continue;
            }
            retVal = CalculetePath(p, type);
            if (retVal)
            {
                break;
            }
        }

        return retVal;
    }

    private bool CheckCalculete()
    {
       
        // Every start point must reach a base point; visited flags on all points are reset before
        // each search so the searches don't block each other.
        foreach(PathPoint point in startPoints)
        {
            foreach (PathPoint mayBS in allPoints)
            {
                mayBS.IsVisited = false;
            }

            if (!CalculetePath(point, PathPointType.BASE_POINT))
            {
               
                return false;
            }
        }
        // A second pass repeats this for finish points; the first start point that fails makes the
        // whole check false.
        foreach (PathPoint point in startPoints)
        {
            foreach (PathPoint mayBS in allPoints)
            {

                mayBS.IsVisited = false;
            }

            if (!CalculetePath(point, PathPointType.FINISH_POINT))
            {
                
                return false;
            }
        }
        return true;
    }

    private void ReadAllPoint()
    {
        GameObject mainPath = GameObject.Find("MainPathPoint");
        if (mainPath != null)
        {
            // Only points under this object take part; if it is missing, the list stays empty and
            // only errors are logged.
            PathPointList = new List<PathPoint>(mainPath.GetComponentsInChildren<PathPoint>());
        }
        else
        {
            Debug.LogError("Main Path Point does not found!!!");
        }

        bool findFinishPoint = false;
        bool findStartPoint = false;
        bool findBasePoint = false;

        foreach (PathPoint point in PathPointList)
        {
            foreach(PathPoint vecPoit in point.MoveList)
            {
                if (vecPoit != null)
                {
                    // Each non-null neighbour is given this point through AddPathPoint.
                    vecPoit.AddPathPoint(point);
                }
            }
            // allPoints is the set whose IsVisited flags CheckCalculete resets, so every point
            // must be added here.
            allPoints.Add(point);
            
            if(point.Type == PathPointType.BASE_POINT)
            {
                basePoints.Add(point);
                findBasePoint = true;
            }

            if (point.Type == PathPointType.START_POINT)
            {
                startPoints.Add(point);
                findStartPoint = true;
            }

            if (point.Type == PathPointType.FINISH_POINT)
            {
                findFinishPoint = true;
            }
        }
        if (!findFinishPoint)
        {
            Debug.LogError(" findFinishPoint does not found!!! ");
        }

        if (!findStartPoint)
        {
            Debug.LogError(" findStartPoint does not found!!! ");
        }

        if (!findBasePoint)
        {
            Debug.LogError(" findBasePoint does not found!!! ");
        }
    }
    /// <summary>
    /// Walks the graph from one point; the Contains check adds each reachable point once and stops
    /// cycles.
    /// </summary>
    private void ReadAllPoints(PathPoint path)
    {
        allPoints.Add(path);
        foreach (PathPoint vecPoit in path.MoveList)
        {
            vecPoit.AddPathPoint(path);
        }
        foreach (PathPoint vecPoit in path.MoveList)
        {
            if (!allPoints.Contains(vecPoit))
            {
                ReadAllPoints(vecPoit);
            }
        }
    }

    public void OnDestroy()
    {
        // Removes each listener that Awake added.
        Messenger.RemoveListener("build_tower_on_path", CheckDropAreas);
        Messenger<DropArea>.RemoveListener("drop_area_click", DropAreaClick);
        Messenger<TowerBase>.RemoveListener("tower_click", TowerClick);
        Messenger<float>.RemoveListener("energy_updated", EnergyUpdated);
        Messenger<List<Prototype>>.RemoveListener("prototype_ready", TakePrototype);
        Messenger<int, int>.RemoveListener("end_game_event", EndGame);
    }

    private void TowerClick(TowerBase twBase)
    {
        // Clicking an existing tower clears the drop-area selection.
        DropAreaClick(null);
    }

    private void OnDropAreaClick(DropArea drop)
    {
        Debug.LogError(drop.Xpos + ":" + drop.Ypos);
    }

    private void ActivateTowerCards()
    {
        view.Activate();
    }

    private void DeActivateTowerCards()
    {
        view.DeActivate();
    }


    public void OnTowerViewClick(string towerId)
    {
        BuildTower(towerId);
    }



    private void BuildTower(string towerId)
    {
        Prototype proto = null;

        // The first prototype whose id matches is used.
        foreach(Prototype p in prototypeList)
        {
            if(p.PrototypeId == towerId)
            {
                proto = p;
                break;
            }
        }

        if(proto != null && StartTowerPrefab != null)
        {
            float cost = proto.GetBaseCost();
            // Short-circuiting means energy is spent only when an area is selected and CanBuy
            // approves the cost.
            if(activDropArea != null && EnergyGenerator.Link.CanBuy(cost) && EnergyGenerator.Link.SpendEnergy(cost, false))
            {
                // The area is closed and made an obstacle before the tower is created on its
                // position and rotation.
                activDropArea.Availiable = false;
                activDropArea.SetObstacle(true, true);
                TowerBase towerBase = null;
                towerBase = Instantiate(StartTowerPrefab, activDropArea.transform.position, activDropArea.transform.rotation).GetComponent<TowerBase>();

                if (UnitsMap == null)
                {
                    UnitsMap = GameObject.Find("UnitsMap");
                }

                Messenger<string, float>.Broadcast("Play_sound", "Abstract_Game_Item_Hit_2", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);

                towerBase.transform.SetParent(UnitsMap.transform);
                // Init runs before SetActive(true), so the tower is set up before it becomes
                // active.
                towerBase.Init(proto, activDropArea, true);
                towerBase.gameObject.SetActive(true);

            }
        }
        // The selection is always cleared afterwards, whether or not a tower was built.
        DropAreaClick(defaultDropArea);
    }
}
