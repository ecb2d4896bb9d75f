/*
 * Moves a NavMeshAgent marker that repeatedly walks the enemy route so the player can see it. It
 * also reroutes the marker when towers change the navmesh. Awake finds the core and exit points by
 * object name and subscribes to game messages, and OnDestroy removes the same listeners.
 * SetPosition picks the next destination, and trigger contacts with the core or exit call it again
 * to keep the loop going. CheckPath and ReloadCorotine recalculate routes after tower builds,
 * time-scale changes or reload requests. An incomplete path sends the marker back to its start,
 * heading for the core.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class PathShower : MonoBehaviour
{
    [SerializeField] public NavMeshAgent agent;
    [SerializeField] private bool showExit;
    [SerializeField] private GameObject particleSystem;

    private Transform exitPosition;
    private Transform corePosition;

    private Transform toPosition;

    private bool toFinish;

    private Vector3 startPosition;

    private IEnumerator reloadEnum;

    private NavMeshPath path;

    private void Awake()
    {
        // This sets a global NavMesh value, so it affects every agent in the scene, not just this
        // one.
        NavMesh.avoidancePredictionTime = 5f;
        Messenger.AddListener("game_start", OnGameStart);
        Messenger<TowerBase,bool>.AddListener("TowerBuild", OnTowerCreate);
        Messenger<float>.AddListener("time_scale_update", OnTimeScaleUpdate);
        // The lookup relies on these exact object names; if either object is missing, .transform
        // throws.
        exitPosition = GameObject.Find("PointOfPath_upSpawn").transform;
        corePosition = GameObject.Find("PointOfPath_down").transform;

        startPosition = transform.position;
        toPosition = corePosition;

        Messenger.AddListener("reloadMovement", ReloadMovement);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("game_start", OnGameStart);
        Messenger<TowerBase, bool>.RemoveListener("TowerBuild", OnTowerCreate);
        Messenger<float>.RemoveListener("time_scale_update", OnTimeScaleUpdate);
        Messenger.RemoveListener("reloadMovement", ReloadMovement);
    }

    /// <summary>
    /// The agent is stopped and the path re-solved after two end-of-frame waits. The second wait is
    /// needed so the navmesh changes from the triggering event are in place; area mask 1 limits the
    /// search to the first area.
    /// </summary>
    private IEnumerator ReloadCorotine()
    {
        if (agent.isActiveAndEnabled)
        {
            agent.isStopped = true;

            path = agent.path;
            
            yield return new WaitForEndOfFrame();

            yield return new WaitForEndOfFrame();

            if (agent.enabled)
            {
                NavMesh.CalculatePath(transform.position, showExit ? exitPosition.position : corePosition.position, 1, path);
                // The stored path object is reused as the output of CalculatePath, so a new path
                // is not allocated for each reload.
                agent.SetPath(path);
                agent.isStopped = false;

                // With no complete route, the marker restarts from its start point heading for the
                // core.
                if (path.status != NavMeshPathStatus.PathComplete)
                {
                    Debug.Log("NoPath");
                    toPosition = corePosition;
                    toFinish = false;
                    ResetPosition();
                    SetPosition();
                }
            }
        }

    }

    private void ReloadMovement()
    {
        if (gameObject.activeInHierarchy)
        {
            // A pending reload is cancelled so that only the newest request recalculates the path.
            if (reloadEnum != null)
            {
                StopCoroutine(reloadEnum);
            }
            reloadEnum = ReloadCorotine();
            StartCoroutine(reloadEnum);
        }
    }

    private void OnTimeScaleUpdate(float noMatter)
    {
        CheckPath();
    }

    private void OnTowerCreate(TowerBase noMatter, bool checkPath)
    {
        if(checkPath)
        {
            CheckPath();
        }
    }

    private void CheckPath()
    {
        // A throwaway path is used only to test whether the current target is still reachable
        // before committing the agent to it.
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(toPosition.position, path);

        if (path.status != NavMeshPathStatus.PathComplete)
        {
            toPosition = corePosition;
            toFinish = false;
            ResetPosition();
            SetPosition();
        }
        else
        {
            agent.destination = toPosition.position;
        }
    }

    private void OnGameStart()
    {
        StartCoroutine(OnGameStartCorotine());
    }

    private IEnumerator OnGameStartCorotine()
    {
        yield return null;
        // Waiting two frames lets other game_start handlers run before the agent is enabled.
        yield return null;

        SetPosition();
    }

    /// <summary>
    /// Deactivating around the move makes the agent re-place on the navmesh at the start point
    /// instead of walking there.
    /// </summary>
    private void ResetPosition()
    {
        gameObject.SetActive(false);
        transform.position = startPosition;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        // Off-mesh links are crossed instantly: the agent jumps to the link end with the particles
        // hidden for the jump.
        if (agent.isOnOffMeshLink)
        {
            agent.isStopped = true;

            particleSystem.SetActive(false);

            agent.nextPosition = agent.currentOffMeshLinkData.endPos;
            agent.CompleteOffMeshLink();

            particleSystem.SetActive(true);

            agent.isStopped = false;

            agent.transform.LookAt(agent.nextPosition);
        }
    }

    /// <summary>
    /// With showExit the route alternates. When toFinish is false, it targets the core, resets to
    /// the start and sets toFinish to true. The next call targets the exit without a reset and sets
    /// toFinish back to false. Without showExit, every call resets and heads for the core.
    /// </summary>
    private void SetPosition()
    {
        if(showExit)
        {
            toPosition = toFinish ? exitPosition : corePosition;

            if(!toFinish)
            {
                ResetPosition();
            }
            toFinish = !toFinish;
        }
        else
        {
            ResetPosition();
        }

        agent.enabled = true;
        
        agent.destination = toPosition.position;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == corePosition.name)
        {
            SetPosition();
        }

        // Reaching the exit counts only while the marker is on the exit leg, when toFinish was set
        // back to false.
        if(other.name == exitPosition.name && showExit && !toFinish)
        {
            SetPosition();
        }
    }
}
