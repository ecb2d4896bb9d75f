/*
 * Creates units under the scene object named UnitsMap and gives each one its Side, a spawn
 * position and a path; SpawnUnit also raises SpawnEvent for every unit it creates. Each SpawnUnit
 * call produces one, two or five units, depending on the spawn style, and adds that count to a
 * running total. Setting IsSpawning to true restarts a coroutine loop that calls SpawnUnit every
 * SpawnDelay seconds until the total reaches MaxSpawnUnits. Setting it to false, or calling
 * Die_Uninit, stops the loop. Init supplies the stats and the prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour, ISpawner
{
    /// <summary>
    /// SpawnUnit multiplies its offsets by this value, so with 0 every computed position equals
    /// transform.position.
    /// </summary>
    const int SPAWN_OFFSET = 0;

    [SerializeField]
    public GameObject unitToSpawn;
    [SerializeField]
    int _maxSpawnUnits;
    [SerializeField]
    bool _isSpawning;
    [SerializeField]
    UnitSpawnStyle _mySpawnStyle;
    [SerializeField]
    float _spawnDelay;
    protected GameObject UnitsMap;
    /// <summary>
    /// This is the path last passed to SpawnUnit; the auto-spawn loop and SpawnUnitWithoutEvent
    /// reuse it.
    /// </summary>
    MyPath path;

    /// <summary>
    /// Running total compared against MaxSpawnUnits; Init does not reset it.
    /// </summary>
    protected int alreadySpawnUnits;

    Coroutine _autoSpan;

    public GameObject UnitToSpawn
    {
        get { return unitToSpawn; }
    }

    public int Side { get; private set; }

    public int MaxSpawnUnits
    {
        get { return _maxSpawnUnits; }
    }

    public bool IsSpawning
    {
        get
        {
            return _isSpawning;
        }

        set
        {
            _isSpawning = value;
            if (value)
            {
                // Stopping first keeps two loops from running when IsSpawning is set to true
                // twice.
                StopAutoSpawn();
                AutoSpawnUnit();
            }
            else
            {
                StopAutoSpawn();
            }
        }
    }

    public UnitSpawnStyle MySpawnStyle
    {
        get { return _mySpawnStyle; }
    }

    public float SpawnDelay
    {
        get { return _spawnDelay; }
    }

    public float TimeSinceLastSpawn { get; private set; }
    public event Action<IBaseControl> SpawnEvent;

    public void Die_Uninit()
    {
        IsSpawning = false;
    }

    public void Init(SpawnerStats stats, GameObject obj)
    {
        _mySpawnStyle = stats.MySpawnStyle;
        _spawnDelay = stats.SpawnDelay;
        _maxSpawnUnits = stats.MaxSpawnUnits;
        TimeSinceLastSpawn = 0;
        unitToSpawn = obj;
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public GameObject SpawnUnitWithoutEvent(Vector3 position)
    {
        if (UnitsMap == null)
        {
            // The object is looked up by name and cached. If it is not found, nothing spawns and
            // the lookup is tried again on the next call.
            UnitsMap = GameObject.Find("UnitsMap");
        }
        if (unitToSpawn == null || UnitsMap == null)
        {
            return null;
        }

        var obj = Instantiate(unitToSpawn, transform.position, transform.rotation, UnitsMap.transform);

        var unit = obj.GetComponent<IBaseControl>();

        obj.SetActive(true);
        unit.SpawnItselfStart(Side, transform.position, path);
        // The new unit is marked as not attackable right after it starts spawning.
        unit.myTarget.EnabledToAttack = false;

        return obj;
    }

    public virtual GameObject[] SpawnUnit(MyPath path)
    {
        this.path = path;
        List<GameObject> spawnUnits = new List<GameObject>();
        if (UnitsMap == null)
        {
            UnitsMap = GameObject.Find("UnitsMap");
        }
        if (unitToSpawn == null || UnitsMap == null)
        {
            return spawnUnits.ToArray();
        }

        // Side 0 spawns along transform.up; any other side spawns along its reverse.
        Vector3 direction = Side == 0 ? transform.up : -1 * transform.up;

        // Any style outside these three cases spawns nothing and leaves the running total
        // unchanged.
        switch (MySpawnStyle)
        {
            case UnitSpawnStyle.DEFAULT:
                alreadySpawnUnits++;
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + direction * SPAWN_OFFSET));
                break;
            case UnitSpawnStyle.PAIR:
                alreadySpawnUnits += 2;
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + direction * SPAWN_OFFSET));
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + direction * SPAWN_OFFSET));
                break;
            case UnitSpawnStyle.FIVE:
                alreadySpawnUnits += 5;
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + direction * SPAWN_OFFSET));
                // The five offsets are forward, forward-right, forward-left, right and left, each
                // scaled by SPAWN_OFFSET.
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + (transform.right + direction) * SPAWN_OFFSET));
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + (-transform.right + direction) * SPAWN_OFFSET));
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position + transform.right * SPAWN_OFFSET));
                spawnUnits.Add(SpawnUnitWithoutEvent(transform.position - transform.right * SPAWN_OFFSET));
                break;
        }

        OnUnitSpawn(spawnUnits);

        return spawnUnits.ToArray();
    }

    protected void OnUnitSpawn(List<GameObject> baseControlsList)
    {
        // SpawnEvent fires once per unit, after the whole batch has been created.
        if (SpawnEvent != null)
        {
            foreach (var item in baseControlsList)
            {
                SpawnEvent.Invoke(item.GetComponent<IBaseControl>());
            }
        }
    }

    void AutoSpawnUnit()
    {
        // The check runs before each batch. With MaxSpawnUnits 10 and PAIR style, the loop spawns
        // 5 batches and stops; with FIVE and a maximum of 12, it spawns 3 batches, 15 units in
        // all.
        if (alreadySpawnUnits >= MaxSpawnUnits)
        {
            return;
        }

        SpawnUnit(path);
        // The first batch spawns immediately; each later batch follows a SpawnDelay wait.
        _autoSpan = StartCoroutine(SpawnWaiting());
    }

    IEnumerator SpawnWaiting()
    {
        yield return new WaitForSeconds(SpawnDelay);
        AutoSpawnUnit();
    }

    void StopAutoSpawn()
    {
        if (_autoSpan != null)
        {
            // Only the latest coroutine handle is stored; every cycle through AutoSpawnUnit
            // replaces it.
            StopCoroutine(_autoSpan);
        }
    }
}
