/*
 * Captures a level built in the scene into serializable data held by a LevelData asset. MapHolder
 * reads placed objects, paths, camera bounds, extra path points, drop areas and terrain heights
 * from its FindPrefabRoot and writes them into an ObjectListItem. The usual sequence is: assign
 * LevelObject, then call SaveToLevelObject, which validates the asset and runs SaveMap. SaveMap
 * refills that data in place and hands it back through SaveToScriptableObject.
 * ReadDataFromSaveLevelData loads the asset's data back into the holder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LightProbesData
{
    /// <summary>
    /// Sized as 3 groups of 9 floats, 27 entries in all.
    /// </summary>
    public float[] coefficients = new float[3 * 9];
}

public class MapHolder : MonoBehaviour
{
    /// <summary>
    /// Format template: string.Format with "Level_1" gives "Assets/Data/LevelsData/Level_1.asset".
    /// </summary>
    public const string LevelAssetPath = "Assets/Data/LevelsData/{0}.asset";

    [SerializeField, Tooltip("собственно наш сборщик карты - префабов, путей и т.д")]
    private FindPrefabRoot finder;

    [Tooltip("Имя для сохронения уровня - если такой уже существует, будем создавать новый с таким stringId")]
    public string StringId = "Level_1";

    [SerializeField, Tooltip("Ссылка на скриптбл объект , для пересохронения данных уже созданного уровня")]
    public LevelData LevelObject;

    [SerializeField, Tooltip("Данные последнего сохронёного уровня")]
    private ObjectListItem LevelData;

    public bool SaveLightMaps = false;
    public bool CopyTextures = false;

    public void SetLevelObject(LevelData data)
    {
        LevelObject = data;
    }

    /// <summary>
    /// Assigns the asset's data reference, so later edits through LevelData act on the same object
    /// the asset holds.
    /// </summary>
    public void ReadDataFromSaveLevelData()
    {
        if (LevelObject == null)
        {
            Debug.LogError("Отсутсвует ссылка на данные уровня");
            return;
        }

        LevelData = LevelObject.data;
    }

    /// <summary>
    /// Builds an empty container tagged with the current StringId and with all four lists
    /// allocated; it is returned, not stored in LevelData.
    /// </summary>
    public ObjectListItem GetNewObjectListItem()
    {
        return new ObjectListItem
        {
            StringId = StringId,
            items = new List<ObjectItem>(),
            paths = new List<PathObjectItem>(),
            dopPaths = new List<DopPathPoint>(),
            dropAreas = new List<DropAreaData>()
        };
    }

    /// <summary>
    /// Assigns whatever LevelData holds, including null, back to the asset.
    /// </summary>
    public void SaveToScriptableObject()
    {
        if (LevelObject == null)
        {
            Debug.LogError("LevelObject is null");
            return;
        }

        LevelObject.data = LevelData;
    }

    /// <summary>
    /// Saves only when LevelObject and its data exist and StringId matches data.StringId; any
    /// failed check logs and returns with nothing changed.
    /// </summary>
    public void SaveToLevelObject()
    {
        if (LevelObject != null)
        {
            if (LevelObject.data == null)
            {
                Debug.LogError("косячный levelObject");
                return;
            }

            if (StringId != LevelObject.data.StringId)
            {
                Debug.LogError("id не совпадает с id levelObject");
                return;
            }

            // Points LevelData at the asset's own data, so SaveMap clears and refills that object
            // in place.
            LevelData = LevelObject.data;

            SaveMap();
        }
        else
        {
            Debug.LogError("LevelObject==null wtf!!!");
            return;
        }
    }

    /// <summary>
    /// Rebuilds items, paths, camera, dop paths, drop areas and heightmap in that order, then
    /// stores the result. A null finder makes it throw.
    /// </summary>
    private void SaveMap()
    {
        if (LevelData == null)
        {
            Debug.LogError("levelData is null");
            return;
        }

        LevelData.items.Clear();

        List<Renderer> rendererList = new List<Renderer>();

        int[] ints;
        Vector4[] vectors;

        #region Теперь тыкаем все объекты
        // For each scene object, the first prefab whose name occurs inside the object's name wins,
        // and the break keeps one entry per object. For example, "Tree (2)" matches a prefab named
        // "Tree", and objects that match no prefab are skipped.
        foreach (Transform objTransform in finder.allObject)
        {
            foreach (GameObject prefab in finder.GetPrefabsBuyQuality())
            {
                if (objTransform.name.Contains(prefab.name))
                {
                    // The renderer list is reused for every object instead of being reallocated.
                    rendererList.Clear();

                    objTransform.gameObject.GetComponentsInChildren(rendererList);

                    // Only renderers tagged "Combinable" get lightmap data saved; ints[i] and
                    // vectors[i] refer to the same renderer.
                    rendererList.RemoveAll(x => x.tag != "Combinable");

                    ints = new int[rendererList.Count];
                    vectors = new Vector4[rendererList.Count];

                    for (int i = 0; i < rendererList.Count; i++)
                    {
                        ints[i] = rendererList[i].lightmapIndex;
                        vectors[i] = rendererList[i].lightmapScaleOffset;
                    }


                    // -1 marks "no teleport". If an object has both components, the TpDublicator
                    // values overwrite the ProtosTeleport ones because it is checked second.
                    int teleportId = -1;
                    int teleportLinkId = -1;
                    int teleportLink2Id = -1;

                    if (objTransform.GetComponent<ProtosTeleport>() != null)
                    {
                        teleportId = objTransform.GetComponent<ProtosTeleport>().MyId;
                        teleportLinkId = objTransform.GetComponent<ProtosTeleport>().GetLinkId();
                    }

                    if (objTransform.GetComponent<TpDublicator>() != null)
                    {
                        teleportId = objTransform.GetComponent<TpDublicator>().MyId;
                        teleportLinkId = objTransform.GetComponent<TpDublicator>().GetLinkId(0);
                        teleportLink2Id = objTransform.GetComponent<TpDublicator>().GetLinkId(1);
                    }


                    // The prefab's name is stored rather than the scene object's, so instance
                    // suffixes are dropped.
                    LevelData.items.Add(new ObjectItem
                    {
                        objectName = prefab.name,
                        position = objTransform.position,
                        scale = objTransform.localScale,
                        rotation = objTransform.rotation,
                        lightmapIndex = ints,
                        lightmapOffsetScale = vectors,
                        myId = teleportId,
                        dopId = teleportLinkId,
                        dopId2 = teleportLink2Id
                    });

                    break;

                }
            }
        }
        #endregion


        #region Теперь тыкаем пути
        LevelData.paths.Clear();

        foreach (var path in finder.allPaths)
        {
            LevelData.paths.Add(new PathObjectItem()
            {
                basePath = new List<ObjectItem>(),
                exitPath = new List<ObjectItem>()
            });

            // Fetches the entry just added, so the base and exit pieces fill that path's lists.
            PathObjectItem pathObjectItem = LevelData.paths[LevelData.paths.Count - 1];

            foreach (Transform baseTransform in path.BasePath)
            {
                foreach (var prefab in finder.PathPrefabs)
                {
                    if (baseTransform.name.Contains(prefab.name))
                    {
                        // Path pieces use the same first-substring match against PathPrefabs and
                        // save position and rotation only, not scale.
                        pathObjectItem.basePath.Add(new ObjectItem
                        {
                            objectName = prefab.name,
                            position = baseTransform.position,
                            rotation = baseTransform.rotation
                        });
                        break;
                    }
                }
            }

            foreach (Transform exitTransform in path.ExitPath)
            {
                foreach (var prefab in finder.PathPrefabs)
                {
                    if (exitTransform.name.Contains(prefab.name))
                    {
                        pathObjectItem.exitPath.Add(new ObjectItem
                        {
                            objectName = prefab.name,
                            position = exitTransform.position,
                            rotation = exitTransform.rotation
                        });
                        break;
                    }
                }
            }
        } // foreach (var path in finder.allPaths)
        #endregion

        // Without a camera, SetCamera is skipped and LevelData keeps its earlier camera values.
        if (finder.tCamera != null)
        {
            LevelData.SetCamera(new Vector4(finder.tCamera.LeftPoint, finder.tCamera.RightPoint, finder.tCamera.TopPoint, finder.tCamera.BotPoint),
                                finder.tCamera.transform.position,
                                finder.tCamera.transform.rotation,
                                finder.tCamera.CameraRange);
        }

        // запихиваем в левел дату
        {
            #region Допы
            {
                LevelData.dopPaths.Clear();

                for (int i = 0; i < finder.startDopPathPoints.Count; i++)
                {
                    // Each start point is renamed "sP" in the scene before its name is passed on;
                    // the returned list replaces dopPaths on every iteration.
                    finder.startDopPathPoints[i].name = "sP";
                    LevelData.dopPaths = finder.FindMoreDopPathPoint(finder.startDopPathPoints[i], finder.startDopPathPoints[i].name, i, LevelData.dopPaths, new List<PathPoint>());
                }
            }
            #endregion

            #region Разметка поля
            {
                LevelData.dropAreas.Clear();

                // TrueForAll is also true for an empty list, so having no drop areas logs this
                // too; saving continues either way.
                if (finder.AllDropAreas.TrueForAll(x => x.id == 0))
                {
                    Debug.LogError("Ids for drop zones are not set");
                }

                foreach (var item in finder.AllDropAreas)
                {
                    if (item.lockPathPoint != null)
                    {
                        Debug.LogError("dropItem.lockPathPoint.name: " + item.lockPathPoint.name);
                    }

                    LevelData.dropAreas.Add(new DropAreaData()
                    {
                        id = item.id,
                        objectName = item.name,
                        point = (item.lockPathPoint == null) ? string.Empty : item.lockPathPoint.name,
                        position = item.transform.position,
                        size = item.GetComponent<UnityEngine.AI.NavMeshObstacle>().size
                    });
                }
            }
            #endregion
        }

        // Without a terrain, the previous Hightmap stays in LevelData.
        if (finder.terrain != null)
        {
            LevelData.Hightmap = finder.terrain.GetHeightArray();
        }

        // Writes the rebuilt data back to the asset; after SaveToLevelObject this reassigns the
        // same reference.
        SaveToScriptableObject();
    }
}
