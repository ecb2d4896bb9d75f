/*
 * Generates level wave data from a pool of unit packs and writes it into a WaveItemObject.
 * AddNewPack builds random packs from source units within an energy range and keeps resultPacks
 * sorted by cost. GenerateLevelData splits EnergyForLevel into countWave budgets that grow
 * geometrically by q. For each budget it calls TryGenerateWave up to maxTryCount times. Each try
 * picks a random number of packs costing within about 10% of the per-pack budget and chains their
 * units on one spawn path. SaveDataToObject then assigns the built waveList to the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class WaveCreator : MonoBehaviour {

    public WaveItemObject waveScriptableItem;
    public int intWaveIndex;

    [SerializeField] private List<SpawnManager.WaveItem> waveList=new List<SpawnManager.WaveItem>();

    [SerializeField] private int countWave = 5;
    [SerializeField] private int EnergyForLevel = 100;

    /// <summary>
    /// Growth ratio between consecutive wave budgets.
    /// </summary>
    [SerializeField] private float q = 1.3f;
    int maxTryCount = 10;

    public SpawnManager.WaveItem resultWaveItem = new SpawnManager.WaveItem();
    [SerializeField] private int energyPerWave = 10;
    [SerializeField] private int fullForAllUnits = 10;
    [SerializeField] private int EnergyForGeneration = 10;
    
    
    
    [SerializeField] private int minCountsPack =4;
    [SerializeField] private int maxCountsPack =7;
    
    [SerializeField] private List<UnitStats> sourceUnitsData=new List<UnitStats>();
    [SerializeField] private List<UnitsPack> resultPacks=new List<UnitsPack>();

    [SerializeField] private int countNewPaks =1;
    [SerializeField] private int minEnergyUnit =1;
    [SerializeField] private int maxEnergyUnit =4;

    [SerializeField] private int minNumberOfUnits = 4;
    [SerializeField] private int maxNumberOfUnit = 6;

    public void SaveDataToObject()
    {
        if (waveScriptableItem == null)
        {
            Debug.LogError("object is null");
            return;
        }
        waveScriptableItem.WaveList = waveList;

    }

    public void GenerateLevelData()
    {
        // First term of a geometric series whose countWave terms sum to EnergyForLevel; e.g. 100,
        // q 1.3 and 5 waves gives 11, then 14, 18, 23, 29 after truncation, a total of 95.
        int minEnergy = (int) ((EnergyForLevel * (1 - q)) / (1 - Mathf.Pow(q, countWave)));

        waveList.Clear();
        int summEnergy = 0;
        for(int i = 0; i < countWave; i++)
        {

            intWaveIndex = i;
            Debug.LogError("minEnergy: " + minEnergy);
            SpawnManager.WaveItem result = new SpawnManager.WaveItem();
            
            int j;
            for (j = 0; j < maxTryCount; j++)
            {
                // TryGenerateWave reads this field, so it is reset to the current budget before
                // every try.
                EnergyForGeneration = minEnergy;
                result = TryGenerateWave();
                if (result != null)
                {
                    break;
                }
            }
            // When every try fails, generation stops and the waves built so far stay in waveList.
            if (j >= maxTryCount)
            {
                Debug.LogError(" не могу сгенерировать волну : " + minEnergy);
                return;
            }
            SetWaveItemToLevel(i,result);
            summEnergy += minEnergy;
            minEnergy = (int) (minEnergy*q);
        }
        Debug.LogError(" summ energy: " + summEnergy);
    }


    public void SetWaveItemToLevel(int index,SpawnManager.WaveItem item)
    {
        Debug.LogError("index: "+ index);
        // Pads waveList with empty waves so index is valid; e.g. 2 waves and index 4 adds 3.
        if (index>=waveList.Count)
        {
            int tmp = index + 1 - waveList.Count;
            for (int i = 0; i < tmp; i++)
            {
                waveList.Add(new SpawnManager.WaveItem());
            }
        }
        waveList[index] = item;
        // Also kept as resultWaveItem, the wave whose Time the next TryGenerateWave reuses.
        resultWaveItem =item;
    }

    public SpawnManager.WaveItem TryGenerateWave()
    {
        

        SpawnManager.WaveItem result = new SpawnManager.WaveItem();
        result.SpawnDatas=new List<SpawnManager.SpawnPointData>();
        
        // Integer Random.Range excludes its maximum, hence the + 1.
        int countPacks = UnityEngine.Random.Range(minCountsPack, maxCountsPack + 1);

        // Integer division; e.g. a budget of 30 over 4 packs gives 7.
        int encPerpack = EnergyForGeneration / countPacks;

        
        List<UnitsPack> foundPacks=new List<UnitsPack>();
        foreach (var unitsPack in resultPacks)
        {
            // The ±10% tolerance is truncated, so 30 accepts costs 27–33 while 7 accepts only 7.
            if (encPerpack + (int)(encPerpack*0.1f) >= unitsPack.ResultCosts && encPerpack - (int)(encPerpack*0.1f) <= unitsPack.ResultCosts)
            {
                foundPacks.Add(unitsPack);
            }
        }
        if (foundPacks.Count <= 0)
        {
            Debug.LogError(" не найдены паки юнитов energyPerpack:"+encPerpack);
            return null;
        }

        fullForAllUnits = 0;
        List<UnitsPack> resultUnitsPacks  = new List<UnitsPack>();
        for (int j = 0; j < countPacks; j++)
        {
            resultUnitsPacks.Add(foundPacks[UnityEngine.Random.Range(0,foundPacks.Count)]);
            fullForAllUnits += resultUnitsPacks[resultUnitsPacks.Count -1].ResultCosts;
        }
        // 30/70 of the chosen packs' total; e.g. 100 gives 42.
        energyPerWave = (int)(fullForAllUnits * 0.3f / 0.7f);
        // Takes the timing object by reference from the previous result, so waves generated in
        // sequence share it.
        result.Time = resultWaveItem.Time;


        result.SpawnDatas.Clear();
        SpawnManager.SpawnPointData data = new SpawnManager.SpawnPointData();
        data.Units = new List<UnitStats>();
       
        foreach (var uPack in resultUnitsPacks)
        {
            foreach (var unit in uPack.units)
            {
                data.Units.Add(unit);
            }

            // A null after each pack becomes a BetweenSpawnsDelay pause when spawned; the trailing
            // one is removed below.
            data.Units.Add(null);
        }
        if (data.Units.Count > 0)
        {
            data.Units.RemoveAt(data.Units.Count - 1);
        }

        // The list was just cleared, so every unit goes on path 0.
        data.Path = result.SpawnDatas.Count;
        result.SpawnDatas.Add(data);
        resultWaveItem = result;
        return result;
    }

    public void AddNewPack()
    {
        // Packs flagged Remove are dropped first.
        RemoveOnRemovePack();
        List<UnitStats> newPackUnits=new List<UnitStats>();
        foreach (var unitStats in sourceUnitsData)
        {
            if (unitStats.Energy >= minEnergyUnit && unitStats.Energy <= maxEnergyUnit)
            {
                newPackUnits.Add(unitStats);
            }
        }

        for (int i = 0; i < countNewPaks; i++)
        {
            if (newPackUnits.Count == 0)
            {
                Debug.LogError("Юниты не ныйдены");
                break;
            }
            // Inclusive on both ends because of the + 1.
            int countUnits = UnityEngine.Random.Range(minNumberOfUnits, maxNumberOfUnit+1);
            UnitsPack unitsPack = new UnitsPack();
            unitsPack.units.Clear();
            unitsPack.ResultCosts = 0;
            for (int j = 0; j < countUnits; j++)
            {
                // Units are drawn with replacement; diff holds the running cost as text.
                unitsPack.units.Add(newPackUnits[UnityEngine.Random.Range(0, newPackUnits.Count)]);
                unitsPack.ResultCosts += unitsPack.units[unitsPack.units.Count - 1].Energy;
                unitsPack.diff = unitsPack.ResultCosts.ToString();
            }
            resultPacks.Add(unitsPack);
        }
        // Sorted ascending by ResultCosts through UnitsPack.CompareTo.
        SortPacks();

    }

    public void RemoveOnRemovePack()
    {
        resultPacks.RemoveAll(item => item.Remove);
    }

    public void SortPacks()
    {
        resultPacks.Sort();
    }

    public void RemoveAllPacks()
    {
        resultPacks.Clear();
    }
}
