/*
 * Holds recorded damage rows, grouped by wave in a SortedList, and answers damage queries for the
 * AI. Rows come from text, one per line, or are created on demand by GetRow. The recorder adds
 * hits to those rows, and the estimators scale them by a tower's damage over
 * TowerEvaluator.DefaultDamage.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

[System.Serializable]
public class TowerLevelData
{
    public TextAsset MyRowsTextAsset;
    public string FileName;
    public SortedList<short, List<Row>> rows = new SortedList<short, List<Row>>();
    public TowerLevelData(TextAsset textAsset)
    {
        MyRowsTextAsset = textAsset;
        LoadData();
    }
    public TowerLevelData()
    {
    }
    public void LoadData(string text)
    {
        // Replaces all rows; each line becomes one Row under its wave.
        rows = new SortedList<short, List<Row>>();
        using (StringReader sr = new StringReader(text))
        {
            string line;
            Row res;
            while ((line = sr.ReadLine()) != null)
            {
                res = new Row(line);
                if (!rows.ContainsKey(res.WaveNum))
                {
                    rows.Add(res.WaveNum, new List<Row>());
                }
                rows[res.WaveNum].Add(res);
            }
        }
    }
    /// <summary>
    /// For each spawn index j below MaxSpawn, sums over the built towers the damage recorded for
    /// that zone, type, spawn and wave, rescaled to the tower's current level. Example: 640
    /// recorded for a tower whose GetDamage(lvl) is 480 adds 640 * 480 / 320 = 960.
    /// </summary>
    public float[] GetWaveDamage(Dictionary<short, TowerBase> builtTowers, short waveNum, short MaxSpawn)
    {
        var result = new float[MaxSpawn];

        for (short j = 0; j < MaxSpawn; j++)
        {
            foreach (var item in builtTowers.Keys)
            {
                var type = builtTowers[item].MyTowerType;
                var lvl = builtTowers[item].Level;
                result[j] += (GetRow(item, type, j, waveNum).DamageCount)
                    * (ComboResolver.GetCombo(type).TowerBasis.GetDamage(lvl)) / TowerEvaluator.DefaultDamage;
            }
        }

        return result;
    }

    /// <summary>
    /// Keys by the last attacker's zone and type, and by the unit's spawn and wave as read from its
    /// UnitDataGatherer.
    /// </summary>
    public Row GetRow(UnitTarget target)
    {
        return GetRow(target.LastAttacker.MyTowerBase.MyDropArea.id, target.LastAttacker.MyTowerBase.MyTowerType, target.GetComponent<UnitDataGatherer>().SpawnId, target.GetComponent<UnitDataGatherer>().WaveNum);
    }

    /// <summary>
    /// Finds the row for the zone, type, spawn and wave. When none exists, it adds a zero-damage
    /// row, and the wave list if needed, so it never returns null and lookups grow the table.
    /// </summary>
    public Row GetRow(short dropId, TowerType type, short spawnId, short waveNum)
    {
        if (!rows.ContainsKey(waveNum))
        {
            rows.Add(waveNum, new List<Row>());
            Debug.LogError("Adding new row!!!!!");
        }
        var item = rows[waveNum].Find(x => x.DropId == dropId && x.type == type && x.SpawnId == spawnId);
        if (item == null)
        {
            item = new Row(dropId, waveNum, type, spawnId);
            rows[waveNum].Add(item);
        }

        return item;
    }

    /// <summary>
    /// Like GetWaveDamage, but for one hypothetical tower whose damage is dmgDiff, such as an
    /// upgrade's damage gain.
    /// </summary>
    public float[] GetDamages(short waveNum, TowerType towerType, short dropId, float dmgDiff, short MaxSpawn)
    {
        var result = new float[MaxSpawn];
        for (short j = 0; j < MaxSpawn; j++)
        {
            result[j] = GetRow(dropId, towerType, j, waveNum).DamageCount * (dmgDiff) /
                                TowerEvaluator.DefaultDamage;
        }

        return result;
    }

    /// <summary>
    /// Requires MyRowsTextAsset to be set.
    /// </summary>
    public void LoadData()
    {
        LoadData(MyRowsTextAsset.text);
    }
    /// <summary>
    /// Lines come out in wave order, in the format Row(string) parses.
    /// </summary>
    public StringBuilder GetRowsString()
    {
        var builder = new StringBuilder();
        foreach (var item in rows.Values)
        {
            foreach (var item1 in item)
            {
                builder.AppendLine(item1.ToString());
            }
        }
        return builder;
    }
}

/// <summary>
/// Damage a tower type at DropId dealt to units of spawn SpawnId in wave WaveNum.
/// </summary>
public class Row
{
    public short DropId;
    public short WaveNum;
    public TowerType type;
    public float DamageCount;
    public short SpawnId;

    /// <summary>
    /// Line format: dropId,wave,type,spawn,damage. Damage is written and parsed with the invariant
    /// culture, so the decimal separator is always a period.
    /// </summary>
    public Row(string line)
    {
        string[] values = line.Split(',');
        DropId = short.Parse(values[0]);
        WaveNum = short.Parse(values[1]);
        type = (TowerType)System.Enum.Parse(typeof(TowerType), values[2]);
        SpawnId = short.Parse(values[3]);
        DamageCount = float.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// DamageCount starts at 0.
    /// </summary>
    public Row(short id, short waveNum, TowerType type, short spawnId)
    {
        this.DropId = id;
        this.WaveNum = waveNum;
        this.type = type;
        SpawnId = spawnId;
    }

    public override string ToString()
    {
        return string.Join(",", new object[] { DropId, WaveNum, type, SpawnId, DamageCount.ToString(System.Globalization.CultureInfo.InvariantCulture) });
    }
}
