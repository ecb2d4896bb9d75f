/*
 * Collects a level's scene objects, paths, extra path start points and drop areas from several
 * root objects into lists, so EnableLevel can show or hide them together. It also turns a graph of
 * linked path points into a flat list of named DopPathPoint records. GetAllObject has to run
 * before EnableLevel, because EnableLevel only walks the lists that GetAllObject filled.
 * FindMoreDopPathPoint is recursive and passes the same result list and visited list through every
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class FindPrefabRoot : MonoBehaviour
{
    public PathPoint DopPathPointPrefab;
    public DropArea DropAreaPrefab;
    public List<GameObject> PathPrefabs = new List<GameObject>();
    public List<DropArea> AllDropAreas = new List<DropArea>();
    public List<PathPoint> startDopPathPoints = new List<PathPoint>();

    public List<GameObject> SimplifyPrefabs;
    public List<GameObject> HighQualityPrefabs;

    /// <summary>
    /// Returns the HighQualityPrefabs list itself, not a copy.
    /// </summary>
    public List<GameObject> GetPrefabsBuyQuality() =>  HighQualityPrefabs;
    

    public SpawnManager spawnManager;
    public TouchCamera tCamera;
    public TowerCreator towerCreator;
    public NavMeshSurface surface;
    public NavMeshSurface surface2;
    public TerrainGenerator terrain;
    
    public GameObject DopPathTarget;
    public GameObject WhenseDropZones;
    public GameObject WhenceMap;
    public GameObject WhencePath;
    public GameObject LightTarget;
    public List<Transform> allObject;
    public List<MyPath> allPaths;

    void Awake()
    {
        
    }



    /// <summary>
    /// Refills the lists from each root in turn, and a null root ends the method, so every list
    /// after it keeps its earlier contents. WhenceMap and LightTarget give only their direct
    /// children. Paths, start points and drop areas are searched at any depth, inactive ones
    /// included.
    /// </summary>
    public void GetAllObject()
    {
        if (WhenceMap == null)
            return;
        allObject.Clear();
        for (int i = 0; i < WhenceMap.transform.childCount; i++)
        {
            allObject.Add(WhenceMap.transform.GetChild(i));
        }

        if (LightTarget != null)
            for (int i = 0; i < LightTarget.transform.childCount; i++)
            {
                allObject.Add(LightTarget.transform.GetChild(i));
            }


        if (WhencePath == null)
            return;
        allPaths.Clear();
        foreach (var item in WhencePath.GetComponentsInChildren<MyPath>(true))
        {
            allPaths.Add(item);
        }

        if (DopPathTarget == null)
            return;

        startDopPathPoints.Clear();

        foreach (var item in DopPathTarget.GetComponentsInChildren<PathPoint>(true))
        {

            if (item.Type == PathPointType.START_POINT)
                startDopPathPoints.Add(item);
        }


        if (WhenseDropZones == null)
            return;

        AllDropAreas.Clear();

        foreach (var item in WhenseDropZones.GetComponentsInChildren<DropArea>(true))
        {
            AllDropAreas.Add(item);
        }
    }



    /// <summary>
    /// Walks the point graph depth-first, renaming each point to its parent's name plus its index
    /// and adding one record per point to path. For example, a first call with name "P" and level 0
    /// names the point P0, its second child P01, and that child's first child P010. checklist holds
    /// the points already visited, so a point reached twice or through a loop is recorded once and
    /// keeps its first name.
    /// </summary>
    public List<DopPathPoint> FindMoreDopPathPoint(PathPoint point, string name, int level, List<DopPathPoint> path, List<PathPoint> checklist)
    {
        foreach (PathPoint item in checklist)
        {
            if (item == point)
                return path;
        }

        point.name = name + level;

        DopPathPoint dopPathPoint = new DopPathPoint()
        {
            name = point.name,
            dopPathPoints = new List<string>(),
            position = point.transform.position,
            type = point.Type,
            rotation = point.transform.rotation

        };
        for (int i = 0; i < point.listMovePoints.Count; i++)
        {
            Debug.LogError(point.name + ":" + point.name + i);
            // A child that was already visited keeps its name; otherwise the name it is expected
            // to get is stored for now.
            string tmp = string.Empty;
            foreach (PathPoint item in checklist)
            {
                if (item == point.listMovePoints[i])
                {
                    tmp = point.listMovePoints[i].name;
                    break;
                }
            }

            if (tmp == string.Empty)
                tmp = point.name + i;

            dopPathPoint.dopPathPoints.Add(tmp);

        }
        // The point is marked visited before recursing, so a path that leads back to it stops
        // there.
        path.Add(dopPathPoint);
        checklist.Add(point);
        Debug.LogError(point.name + " count : " + path.Count);

        for (int i = 0; i < point.listMovePoints.Count; i++)
        {
            path = FindMoreDopPathPoint(point.listMovePoints[i], point.name, i, path, checklist);
        }
        // Every child has been visited by now, so its name is final; store the names actually given.
        for (int i = 0; i < point.listMovePoints.Count; i++)
        {
            dopPathPoint.dopPathPoints[i] = point.listMovePoints[i].name;
        }
        return path;
    }

    public void EnableLevel(bool activ)
    {
        foreach (var item in allObject)
        {
            item.gameObject.SetActive(activ);
        }

        foreach (var item in allPaths)
        {
            item.gameObject.SetActive(activ);
        }

        foreach (var item in AllDropAreas)
        {
            item.gameObject.SetActive(activ);
        }



    }

    public void DeleteLevel()
    {

    }
}
