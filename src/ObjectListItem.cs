/*
 * Serializable record of one level: terrain heights, lighting, camera setup, placed objects,
 * paths, extra path points and drop areas.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectListItem
{
    public List<MTrineVit> terrainHightmap = new List<MTrineVit>();

    public LightingScenario lightingScenariosData;

    /// <summary>
    /// Unity does not serialize 2D arrays, so the grid is stored as one triple per cell. The getter
    /// builds a new 128 by 128 array on each read, and edits to that array are lost unless it is
    /// assigned back. Cells beyond 128 in either axis are dropped: setting a 256 by 256 grid stores
    /// 65536 triples, but only the first quarter reads back.
    /// </summary>
    public float[,] Hightmap
    {
        get
        {
            float[,] tmp = new float[128, 128];
            if (terrainHightmap.Count > 0)
            {
                foreach (var item in terrainHightmap)
                {
                    if (tmp.GetLength(0) > item.First && tmp.GetLength(1) > item.Second)
                    {
                        tmp[item.First, item.Second] = item.Third;
                    }
                }


            }

            return tmp;
        }
        set
        {
            terrainHightmap.Clear();
            for (int i = 0; i < value.GetLength(0); i++)
            {
                for (int j = 0; j < value.GetLength(1); j++)
                {
                    terrainHightmap.Add(new MTrineVit(i, j, value[i, j]));
                }
            }
        }
    }
    public string StringId;
    public Vector4 touchCamearaData;
    public Vector3 touchCameraPosition;
    public Quaternion touchCameraRotation;
    public Vector2 touchCameraRange;
    public List<ObjectItem> items;
    public List<PathObjectItem> paths;
    public List<DopPathPoint> dopPaths;
    public List<DropAreaData> dropAreas;

    public void SetCamera(Vector4 vector4, Vector3 camPosition, Quaternion camRotation, Vector2 camRange)
    {
        touchCamearaData = vector4;
        touchCameraPosition = camPosition;
        touchCameraRotation = camRotation;
        touchCameraRange = camRange;
    }
}
