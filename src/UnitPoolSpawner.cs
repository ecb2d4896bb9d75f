/*
 * A singleton pool of unit instances. CollectUnit parks a unit inactive under the spawner.
 * SpawnUnitInPosition takes the first pooled unit, creating one if the pool is empty, then
 * initializes it with the stats and difficulty factors, places it, activates it and starts it on a
 * path. ItemIsLoaded reads the mission, quality and factors from DataHolder, and GetUnitBase picks
 * the prefab from the mission's race or the quality setting.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UnitPoolSpawner : MonoBehaviour
{
    public UnitBase Unit;
    public UnitBase UnitSimply;
    public static UnitPoolSpawner Link;
    public GameObject UnitsMap;
    
    public int Side;

    Mission mission;
    Quality quality;

    bool HardModEnable;

    private MyPath path;

    [System.NonSerialized]
    public List<RaceUnitBase> NewUnits = new List<RaceUnitBase>();

    UnityEngine.AI.NavMeshHit hit;

    public Vector3 forwardDirection;

    [System.NonSerialized]
    public List<UnitBase> PoolUnits = new List<UnitBase>();

    float HpFactor = 1;

    float SpeedFactor = 1;

    float distanceToScatter = 1;

    private void Awake()
    {
        // The first instance becomes Link and is the only one that listens; later duplicates
        // remove their component.
        if (Link == null)
        {
            Link = this;
            Messenger<LOADING_ITEMS>.AddListener("item_is_loaded", ItemIsLoaded);
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    {
        Messenger<LOADING_ITEMS>.RemoveListener("item_is_loaded", ItemIsLoaded);
    }

    private void ItemIsLoaded(LOADING_ITEMS arg1)
    {
        if(DataHolder.Link != null)
        {
            mission = DataHolder.Link.mission;
            quality = DataHolder.Link.Quality;
            HardModEnable = DataHolder.Link.HardModIsActiv;
            // Hard mode applies both hard factors; otherwise only a speed factor other than 1 is
            // taken, and HpFactor is left as it was.
            if (HardModEnable) {
                HpFactor = DataHolder.Link.HardHpFactor;
                SpeedFactor = DataHolder.Link.HardMoveSpeed;
            }
            else if (DataHolder.Link.SpeedFactor != 1) {
                SpeedFactor = DataHolder.Link.SpeedFactor;
            }
        }
    }

    public void CollectUnit(UnitBase uB)
    {
        // Parked inactive under the spawner until SpawnUnitInPosition reuses it.
        uB.transform.SetParent(transform);
        uB.gameObject.SetActive(false);
        PoolUnits.Add(uB);
    }

    internal UnitBase SpawnUnit(UnitStats unitStats, short waveNum, MyPath path, float delay)
    {

        // Spawns at the spawner's own position with no exit move.
        return SpawnUnitInPosition(unitStats, waveNum,  path, delay, transform.position, false);

    }

    internal UnitBase SpawnUnit(UnitStats unitStats, short waveNum, MyPath path, Vector3 position, float delay)
    {

        return SpawnUnitInPosition(unitStats, waveNum, path, delay, position, false);

    }

    public UnitBase SpawnUnitInPosition(UnitStats unitStats, short waveNum, MyPath path, float delay, Vector3 position, bool exitMove, bool autoActivation = false, bool needScatter = false)
    {
        
        if(PoolUnits.Count == 0)
        {
            // The pool grows by one on demand, using the prefab GetUnitBase chooses at that
            // moment.
            PoolUnits.Add(Instantiate(GetUnitBase));
        }
        if (path != null)
        {
            // A non-null path is remembered, and a null path reuses the last one given.
            this.path = path;
        }
        else
        {
            path = this.path;
        }
        
        // The first pooled unit is used, and it is removed from the pool only after setup
        // finishes.
        UnitBase newUnit = PoolUnits[0];

        newUnit.Init(unitStats, waveNum, true);

        if (HardModEnable) {
            // Both values are scaled, so the HP ratio is kept; 100/100 with factor 1.5 becomes
            // 150/150.
            newUnit.myTarget.MaxHP *= HpFactor;
            newUnit.myTarget.HP *= HpFactor;
        }
        if (SpeedFactor != 1){
            newUnit.myMovement.MoveSpeed *= SpeedFactor;
        }
        
        // Stored on the unit even when it is 1.
        newUnit.SpeedFactor = SpeedFactor;
        if (UnitsMap == null)
        {
            UnitsMap = GameObject.Find("UnitsMap");
        }

        newUnit.transform.parent = UnitsMap.transform;
        if (needScatter) {
            // Scatter picks a random point within distanceToScatter (1) on the XZ plane, snaps it
            // to the NavMesh within 1 unit on area mask 1, and falls back to the exact position if
            // no point is found.
            Vector2 rndPos = Random.insideUnitCircle * distanceToScatter;
            Vector3 rndVect = new Vector3(rndPos.x, 0, rndPos.y) + position;

            if (!UnityEngine.AI.NavMesh.SamplePosition(rndVect, out hit, 1f, 1)) {
                newUnit.transform.position = position;
            } else {
                newUnit.transform.position = hit.position;
            }
        } else {
            // Moves the unit forward by the distance it would cover in delay seconds at its stats
            // speed; for example, speed 2 and delay 1.5 puts it 3 units along forwardDirection.
            newUnit.transform.position = position + unitStats.MoveSpeed * delay * forwardDirection;
        }
        
        newUnit.transform.rotation = Quaternion.identity;
        newUnit.gameObject.SetActive(true);

        if (unitStats != null) {
            // Gets the forward-shifted position even when the unit was scattered.
            newUnit.SpawnItselfStart(Side, position + unitStats.MoveSpeed * delay * forwardDirection, path, autoActivation);
        }

        if (exitMove) {
            // The exit move is started on the spawner and deferred by MoveToExti.
            StartCoroutine(MoveToExti(newUnit));
        }

        if (newUnit.myVisual == null)
        {
            // Looked up once and cached on the unit for later spawns.
            newUnit.myVisual = newUnit.GetComponentInChildren<DefaultUnitVisual>();
        }

        if (newUnit.myVisual != null)
        {
            newUnit.myVisual.ReloadModel();
        }

        PoolUnits.Remove(newUnit);

        return newUnit;
    }

    /// <summary>
    /// A unit whose race matches the mission's race wins; otherwise Hight quality gives Unit and
    /// every other quality gives UnitSimply.
    /// </summary>
    UnitBase GetUnitBase {
        get {
            if(NewUnits.Count > 0 && mission != null)
            {
                foreach (RaceUnitBase race in NewUnits)
                {
                    if (race.raceType == mission.levelRace)
                    {
                        return race.Unit;
                    }
                }
            }

            if (quality == Quality.Hight)
            {
                return Unit;
            }
            return UnitSimply;
        }
    }

    public void PreLoadUnits(int count)
    {
        // Fills the pool with count inactive instances of the currently chosen prefab.
        AddUnits(GetUnitBase, count);
    }

    void AddUnits(UnitBase uBase, int count)
    {
        UnitBase _tmp;
        for (int i = 0; i < count; i++)
        {
            _tmp = Instantiate(uBase);
            _tmp.transform.SetParent(transform);
            _tmp.gameObject.SetActive(false);
            PoolUnits.Add(_tmp);
        }
    }

    IEnumerator MoveToExti(UnitBase ub) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Runs after five end-of-frame waits, giving the freshly spawned unit a few frames before
        // MoveToExit.
        ub.MoveToExit();
    }
}
