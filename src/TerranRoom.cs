/*
 * Spawn room with a door. Awake closes the door, and SpawnUnitWave runs a timed sequence from the
 * data passed to Init, which must come first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class TerranRoom : MonoBehaviour
{
    public int index;
    [SerializeField]
    private GameObject obstacle;
    [SerializeField]
    private GameObject spawnPoint;
    [SerializeField]
    private TerranRoomView view;

    private TerranRoomDate dates;
    private const float timeToCloseDoor = 30f;

    public SpawnManager spawner;
    float timeToStart = 3f;

    public int Level
    {
        get
        {
            // -1 means Init has not been called.
            return dates == null ? -1 : dates.level;
        }
    }

    public void Init(TerranRoomDate date)
    {
        dates = date;
    }

    public void SetActiv(bool activ)
    {
        gameObject.SetActive(activ);
    }

    public void SpawnUnitWave()
    {

        StartCoroutine(SpawnWave());
    }

    private void Awake()
    {
        BlockDoor();
    }

    /// <summary>
    /// 3 s after ReadyToSpawn the door opens. After dates.duration, dates.count units spawn at
    /// spawnPoint on the chosen path, spaced by the unit's TimeTospawn. The door is left open.
    /// </summary>
    IEnumerator SpawnWave()
    {
        view.ReadyToSpawn();
        yield return new WaitForSeconds(timeToStart);

        UnBlockDoor();
        yield return new WaitForSeconds(dates.duration);

        // A count of zero spawns nothing but still reaches StopSpawn.
        for (int i = 0; i < dates.count; i++)
        {
            var ub = UnitPoolSpawner.Link.SpawnUnitInPosition(dates.stat, -1, spawner.path[dates.pathIndex], 0f, spawnPoint.transform.position, false, true, true);
            yield return new WaitForSeconds(dates.stat.TimeTospawn);
        }


        view.StopSpawn();
    }

    public void BlockDoor()
    {
        view.UseDoor(false);
    }

    public void UnBlockDoor()
    {
        view.UseDoor(true);
    }
}
