/*
 * Debug view of recorded tower damage over the map. ShowZonesIds puts a red text label with each
 * non-default zone's id at that zone. While ShowDamageOutput is on, Update runs every RefreshRate
 * frames. It sums DamageCount per drop zone from the TowerEvaluator's rows, for the waves chosen
 * in WaveOption and the tower types in Types. It then draws a stack of up to ten cubes over each
 * zone, with height and colours set by Display. Start must have run to find the evaluator and
 * spawner, and AllDropAreas must be filled by InitDropAreas or ShowZonesIds before anything is
 * drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MapDataVisualizer : MonoBehaviour
{
    public TowerEvaluator MyTowerEvaluator;
    public List<DropArea> AllDropAreas;
    public List<TextMesh> AllIdText;

    /// <summary>
    /// Tower types whose rows count toward the totals.
    /// </summary>
    public TowerType[] Types;
    public short WaveNum;
    /// <summary>
    /// Cube size is scale / 10 units.
    /// </summary>
    [Range(0, 10)]
    public float scale;
    public bool ShowDamageOutput;
    /// <summary>
    ///  Number of frames between damage display refreshes
    /// </summary>
    public short RefreshRate;
    public Color[] Colors;
    /// <summary>
    /// Absolute mode: FirstCubeDamage is the smallest cube unit, and each larger unit is
    /// DamageIncreasePerColorChange times the one before.
    /// </summary>
    public float FirstCubeDamage;
    public float DamageIncreasePerColorChange;
    public DamageDisplay Display;
    public Vector3 Offset;
    public float Spacing;

    public Material DefaultMaterial;

    /// <summary>
    /// Bit mask of the waves to total: bit n includes wave n. Example: 5 (binary 101) shows waves 0
    /// and 2.
    /// </summary>
    public int WaveOption;

    /// <summary>
    /// Works only in play mode, and adds new label objects on every call without removing earlier
    /// ones.
    /// </summary>
    public void ShowZonesIds()
    {
        if (!Application.isPlaying)
        {
            Debug.LogError("Works only in runtime!!");
            return;
        }
        if (AllDropAreas == null || AllDropAreas.Count==0)
        {
            AllDropAreas = new List<DropArea>();
            foreach (var item in FindObjectsOfType<DropArea>())
            {
                if (item.IsDefaultDropZone)
                {
                    continue;
                }
                AllDropAreas.Add(item);
            }
        }
        if (AllIdText==null)
        {
            AllIdText = new List<TextMesh>();
        }
        GameObject go;
        TextMesh textMesh;
        foreach (var item in AllDropAreas)
        {
            if (item.IsDefaultDropZone)
            {
                continue;
            }
            go = new GameObject("IDText");
            go.transform.position = item.transform.position;
            go.transform.localRotation = Quaternion.Euler(90, -90, 0);
            textMesh = go.AddComponent<TextMesh>();
            AllIdText.Add(textMesh);
            textMesh.text = item.id.ToString();
            textMesh.color = Color.red;
        }
    }

    public short WaveCount
    {
        get
        {
            // Returns 0 until Start has found the spawner.
            return (short)(spawnManager?.CurrentLevelData.Count ?? 0);
        }
    }

    private float max;
    private float min;
    /// <summary>
    /// Frames counted since the last refresh.
    /// </summary>
    private short refreshes;

    /// <summary>
    /// Standart scales by the largest total, Relative by the min-max range, and Absolute splits
    /// each total into colour units.
    /// </summary>
    public enum DamageDisplay
    {
        Standart,
        Relative,
        Absolute
    }

    private List<Row> MyRows;
    private List<Row> tRow;

    private void Start()
    {
        MyTowerEvaluator = GetComponent<TowerEvaluator>();
        spawnManager = FindObjectOfType<SpawnManager>();
        damages = new Dictionary<short, float>();
    }

    public void InitDropAreas()
    {
        AllDropAreas = new List<DropArea>();
        foreach (var item in FindObjectsOfType<DropArea>())
        {
            if (item.IsDefaultDropZone) { continue; }
            AllDropAreas.Add(item);
        }
        Debug.LogError($"Count: {AllDropAreas.Count}");
    }

    private void Update()
    {
        refreshes++;
        if (ShowDamageOutput && refreshes >= RefreshRate)
        {
            damages.Clear();
            refreshes = 0;
            max = 0;
            min = float.MaxValue;
            // Fewer than two areas counts as not initialised.
            if (AllDropAreas == null || AllDropAreas.Count <= 1)
            {
                Debug.LogError("Drop Areas Not Initialized");
                return;
            }
            // Needs rows for at least WaveNum + 1 waves.
            if (MyTowerEvaluator == null || MyTowerEvaluator.data.rows == null || MyTowerEvaluator.data.rows.Count <= WaveNum)
            {
                Debug.LogError("Data is absent");
                return;
            }
            for (short wv = 0; wv < WaveCount; wv++)
            {
                if ((1<<wv & WaveOption) == 0)
                {
                    continue;
                }
                if (MyTowerEvaluator.data.rows.Count <= wv)
                {
                    continue;
                }
                foreach (var row in MyTowerEvaluator.data.rows[wv])
                {
                    if (Array.Exists(Types, x => x == row.type))
                    {
                        if (!damages.ContainsKey(row.DropId))
                        {
                            damages.Add(row.DropId, 0);
                        }
                        damages[row.DropId] += row.DamageCount;
                    }
                }
            }
            foreach (var item in damages.Values)
            {
                max = Mathf.Max(item, max);
                min = Mathf.Min(item, min);
            }
            // Zones without any recorded row draw zero cubes, which hides their stack.
            foreach (var item in AllDropAreas)
            {
                if (!damages.ContainsKey(item.id))
                {
                    DrawDamage(item, 0);
                }
                else
                {
                    switch (Display)
                    {
                        case DamageDisplay.Relative:
                            // Maps min..max linearly to 1..10 cubes; the max zone gives 10. If all
                            // zones are equal, each is the max and gets 10.
                            DrawDamage(item, max > min ? Mathf.FloorToInt(1 + 9 * ((damages[item.id] - min) / (max - min))) : 10);
                            break;
                        case DamageDisplay.Absolute:
                            DrawDamageAbsolute(item, damages[item.id]);
                            break;
                        case DamageDisplay.Standart:
                        default:
                            // Standart draws floor(1 + 9 * total / max). Example: with max 100, a
                            // total of 50 gives floor(5.5) = 5; the largest zone gets 10 and a
                            // zero total gets 1.
                            DrawDamage(item, Mathf.FloorToInt(1 + 9 * ((damages[item.id]) / max)));
                            break;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Greedily splits the damage into cubes per colour, largest unit first. Example: 3 colours,
    /// FirstCubeDamage 10 and increase 4 give units 160, 40 and 10, so damage 250 gives counts {1,
    /// 2, 1} with 0 left. A remainder below FirstCubeDamage is dropped.
    /// </summary>
    private void DrawDamageAbsolute(DropArea drop, float damageCount)
    {
        var pxCount = new int[Colors.Length];
        for (var colorInx = 0; colorInx < pxCount.Length; colorInx++)
        {
            var scale1 = FirstCubeDamage * Mathf.Pow(DamageIncreasePerColorChange, Colors.Length - 1 - colorInx);
            pxCount[colorInx] = Mathf.FloorToInt(damageCount / scale1);
            damageCount -= pxCount[colorInx] * scale1;
        }
        DrawDamage(drop, pxCount);
    }

    /// <summary>
    /// Draws one zone's stack from counts per colour group; the sum of v is the number of cubes
    /// shown. Each zone keeps ten cube primitives, made on first use and then reused. Shown cubes
    /// are activated and the rest deactivated.
    /// </summary>
    private void DrawDamage(DropArea drop, params int[] v)
    {
        if (Drawables == null)
        {
            Drawables = new Dictionary<short, GameObject[]>();
        }
        if (!Drawables.ContainsKey(drop.id))
        {
            Drawables.Add(drop.id, new GameObject[10]);
            for (int i = 0; i < 10; i++)
            {
                Drawables[drop.id][i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
                if (DefaultMaterial != null)
                {
                    Drawables[drop.id][i].GetComponent<MeshRenderer>().sharedMaterial = DefaultMaterial;
                }
            }
        }
        int cnt = 0;
        Color currentColor;
        for (int j = 0; j < v.Length; j++)
        {
            for (int k = 0; k < v[j]; k++)
            {
                try
                {
                    if (Display == DamageDisplay.Relative || Display == DamageDisplay.Standart)
                    {
                        // Blends from Colors[0] at the bottom toward the last colour by stack
                        // position: cube cnt gets (last * cnt + first * (10 - cnt)) / 10.
                        currentColor = (Colors[Colors.Length - 1] * cnt + Colors[0] * (10 - cnt)) / 10;
                    }
                    else
                    {
                        // Group j takes Colors[Length - 1 - j], so the largest unit gets the last
                        // colour and FirstCubeDamage cubes get Colors[0].
                        currentColor = Colors[v.Length - j - 1];
                    }
                    Drawables[drop.id][cnt].GetComponent<MeshRenderer>().material.color = currentColor;
                    Drawables[drop.id][cnt].gameObject.SetActive(true);
                    Drawables[drop.id][cnt].transform.localScale = scale / 10 * Vector3.one;
                    // Cubes are stacked 1.25 cube sizes apart, starting half a cube above the drop
                    // position plus Offset. Example: scale 2 gives 0.2 cubes centred at 0.1, 0.35
                    // and 0.6 above it.
                    Drawables[drop.id][cnt].transform.position = drop.transform.position + Offset + scale / 10 * ((0.5f + cnt * 1.25f)) * Vector3.up;
                }
                catch (System.Exception e)
                {
                    // A failure on one cube is logged with the zone id, cube index and group
                    // count, and drawing continues.
                    Debug.LogError($"id:{drop.id}   j: {cnt}  v[{j}]={v[j]}  {e}");
                }
                cnt++;
            }
        }
        while (cnt < 10)
        {
            Drawables[drop.id][cnt].gameObject.SetActive(false);
            cnt++;
        }
    }

    private Dictionary<short, GameObject[]> Drawables;
    private SpawnManager spawnManager;
    private Dictionary<short, float> damages;
}
