using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Common part of every tower and unit: gathers the target, movement, attackers, spawner and AI
/// found on the object, runs the spawn and death cycles and relays the events of its parts.
/// Spawn: SpawnItselfStart -> SpawnStartEvent (the visual plays the spawn) -> SpawnEnd ->
/// SpawnEndEvent. Death: the target dies -> DieStart -> DieStartEvent (the visual plays the death)
/// -> DieEnd.
/// </summary>
public class Base : MonoBehaviour, IBaseControl, IBaseInfo
{
    /// <summary>
    /// How far below or above the spawn point the NavMesh is looked for.
    /// </summary>
    private const float NAVMESH_SEARCH_RANGE = 5f;
    /// <summary>
    /// Area mask that takes every NavMesh area.
    /// </summary>
    private const int ALL_AREAS = -1;

    [SerializeField] private int _side;
    [SerializeField] private Race _myRace;
    [SerializeField] protected ObjectType _myObjectType;
    [SerializeField] protected string _objectId;
    [SerializeField] protected float _timeMax;
    [SerializeField] protected bool _hasFly;
    [SerializeField] protected int _level;
    [SerializeField] protected float rangeOfView;

    public ITarget myTarget { get; set; }
    public IMovement myMovement;
    protected IAttacker[] myAttackers = new IAttacker[0];
    protected ISpawner mySpawner;
    protected IUnitAI myAI;

    /// <summary>
    /// Time.time at the end of the spawn.
    /// </summary>
    protected float startTime;

    #region Events

    /// <summary>
    /// Raised a frame after SpawnItselfStart, so a visual started in the same frame hears it. The
    /// listener calls SpawnEnd when its spawn animation is over.
    /// </summary>
    public event Action SpawnStartEvent;
    public event Action<IBaseControl> SpawnEndEvent;
    public virtual event Action<IBaseControl> DieStartEvent;
    public event Action<IAttacker, Vector3, ITarget, Action<float, float, Vector3, ITarget>> BaseAttackStartEvent;
    public event Action<int> IJustHaveMadenCrit;
    public event Action<string> IJustHaveEvaded;
    public event Action<int, DamageType> TakeDamageEvent;
    public event Action<AIStatesEnum, AIStatesEnum> AiStateChanged;

    /// <summary>
    /// Only a tower levels up; subscribing on any other object does nothing.
    /// </summary>
    event Action<TowerBase> IBaseControl.OnLevelUpEvent
    {
        add
        {
            if (this is TowerBase tower) tower.OnLevelUpEvent += value;
        }
        remove
        {
            if (this is TowerBase tower) tower.OnLevelUpEvent -= value;
        }
    }

    #endregion

    #region Properties

    public int Side => _side;

    public Race MyRace => _myRace;

    public ObjectType MyObjectType => _myObjectType;

    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    /// <summary>
    /// Seconds the object lives after its spawn; zero or less means forever.
    /// </summary>
    public float TimeMax => _timeMax;

    public float RangeOfView
    {
        get { return rangeOfView; }
        set { rangeOfView = value; }
    }

    public float SpeedFactor { get; set; } = 1f;

    public IAttacker[] MyAttackers => myAttackers;

    public IUnitAI MyAI => myAI;

    public float HP => myTarget != null ? myTarget.HP : 0;

    public float MaxHP => myTarget != null ? myTarget.MaxHP : 0;

    public Vector3 Position => transform.position;

    public Vector3 GlobalPosition => transform.position;

    /// <summary>
    /// Damage per second of all attackers together.
    /// </summary>
    public float DPS
    {
        get
        {
            float dps = 0;
            foreach (IAttacker attacker in myAttackers)
            {
                dps += attacker.DPS;
            }
            return dps;
        }
    }

    #endregion

    #region Unity events

    public virtual void Awake()
    {
        myTarget = GetComponent<ITarget>();
        myMovement = GetComponent<IMovement>();
        myAttackers = GetComponents<IAttacker>();
        mySpawner = GetComponent<ISpawner>();
        myAI = GetComponent<IUnitAI>();
        if (myAI != null)
        {
            myAI.SetComponent(myTarget, myMovement, myAttackers, mySpawner, rangeOfView);
        }
    }

    public virtual void Start()
    {
        SubscribeToEvents();
    }

    protected virtual void SubscribeToEvents()
    {
        if (myTarget != null)
        {
            myTarget.DieStartEvent += DieStart;
            myTarget.TakeDamageEvent += OnTakeDamage;
            myTarget.IJustHaveEvaded += OnEvaded;
        }

        foreach (IAttacker attacker in myAttackers)
        {
            attacker.AttackStartEvent += OnAttackStartEvent;
            attacker.IJustHaveMadenCrit += OnCrit;
        }

        if (myAI != null)
        {
            myAI.StateChangedEvent += OnAiStateChanged;
        }
    }

    protected virtual void OnDestroy()
    {
        Messenger<GameResultEnum, int>.RemoveListener("Game_Result", OnGameResult);
        Messenger<int>.RemoveListener("Game_End", OnGameEnd);
        if (myTarget != null)
        {
            myTarget.DieStartEvent -= DieStart;
            myTarget.TakeDamageEvent -= OnTakeDamage;
            myTarget.IJustHaveEvaded -= OnEvaded;
        }

        foreach (IAttacker attacker in myAttackers)
        {
            attacker.AttackStartEvent -= OnAttackStartEvent;
            attacker.IJustHaveMadenCrit -= OnCrit;
        }

        if (myAI != null)
        {
            myAI.StateChangedEvent -= OnAiStateChanged;
        }
    }

    #endregion

    #region Spawn

    /// <summary>
    /// The spawner has already placed the object; it is only lifted or lowered onto the NavMesh.
    /// The path is handed to the movement, which walks it once the AI is turned on.
    /// </summary>
    public void SpawnItselfStart(int side, Vector3 position, MyPath path)
    {
        _side = side;
        if (myTarget != null)
        {
            myTarget.SetSide(side);
            myTarget.HasFly = _hasFly;
        }
        foreach (IAttacker attacker in myAttackers)
        {
            attacker.SetSide(side);
        }
        myAI?.SetSide(side);
        mySpawner?.SetSide(side);

        MoveToNavmeshHeight(position);
        if (myMovement != null && path != null)
        {
            myMovement.Path = path;
        }

        // Removed again in DieStart of a unit, so each life subscribes once.
        Messenger<GameResultEnum, int>.AddListener("Game_Result", OnGameResult);
        Messenger<int>.AddListener("Game_End", OnGameEnd);

        Messenger<IBaseInfo>.Broadcast("Object_Spawn_Start", this, MessengerMode.DONT_REQUIRE_LISTENER);
        StartCoroutine(SpawnStartNextFrame());
    }

    /// <summary>
    /// With no visual listening there is no spawn animation, and the spawn ends at once.
    /// </summary>
    private IEnumerator SpawnStartNextFrame()
    {
        yield return null;
        if (SpawnStartEvent != null)
        {
            SpawnStartEvent();
        }
        else
        {
            SpawnEnd();
        }
    }

    public virtual void SpawnEnd()
    {
        startTime = Time.time;

        if (myTarget != null)
        {
            myTarget.OnSpawnEnd(true);
        }

        foreach (IAttacker attacker in myAttackers)
        {
            attacker.OnSpawnEnd();
        }

        if (myAI != null)
        {
            myAI.OnSpawnEnd();
            myAI.SetTurnedOn(true);
        }
        else if (myMovement != null && myMovement.Path != null)
        {
            myMovement.ContinuePath();
        }

        if (TimeMax > 0)
        {
            StartCoroutine(DieAfterTimeToLifeLeft(TimeMax));
        }

        OnSpawnEnd();
    }

    /// <summary>
    /// Last step of every spawn: tells the listeners the object is ready.
    /// </summary>
    protected void OnSpawnEnd()
    {
        SpawnEndEvent?.Invoke(this);
        Messenger<IBaseInfo>.Broadcast("Object_Spawn_End", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Only the height is taken from the NavMesh under v3; the object keeps its place on the
    /// ground plane.
    /// </summary>
    protected virtual void MoveToNavmeshHeight(Vector3 v3)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(v3, out hit, NAVMESH_SEARCH_RANGE, ALL_AREAS))
        {
            Vector3 position = transform.position;
            position.y = hit.position.y;
            transform.position = position;
        }
    }

    /// <summary>
    /// A fixed object is frozen in place once it stands, so physics no longer moves it.
    /// </summary>
    protected IEnumerator TurnIntoStone()
    {
        yield return new WaitForEndOfFrame();
        foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
        {
            body.isKinematic = true;
        }
    }

    #endregion

    #region Death

    /// <summary>
    /// Called when the target dies. With no one listening there is no death animation, and the
    /// death ends at once.
    /// </summary>
    protected virtual void DieStart(ITarget target)
    {
        Messenger<GameResultEnum, int>.RemoveListener("Game_Result", OnGameResult);
        Messenger<int>.RemoveListener("Game_End", OnGameEnd);
        bool watched = DieStartEvent != null;
        DieStartEvent?.Invoke(this);
        DisableAll();
        if (!watched)
        {
            DieEnd();
        }
    }

    /// <summary>
    /// Called by the visual when the death animation is over.
    /// </summary>
    public virtual void DieEnd()
    {
        Destroy(gameObject);
    }

    protected IEnumerator DieAfterTimeToLifeLeft(float time)
    {
        yield return new WaitForSeconds(time);
        if (myTarget != null)
        {
            myTarget.DieMotherFuckerDie();
        }
        else
        {
            DieStart(null);
        }
    }

    /// <summary>
    /// Switches every part off: the AI stops thinking, attackers stop firing, the movement stops,
    /// the spawner stops spawning and the target can no longer be attacked.
    /// </summary>
    protected void DisableAll()
    {
        StopAllCoroutines();
        myAI?.Die_Uninit();
        foreach (IAttacker attacker in myAttackers)
        {
            attacker.Die_Uninit();
        }
        myMovement?.Die_Uninit();
        mySpawner?.Die_Uninit();
        myTarget?.Die_Uninit();
    }

    #endregion

    #region Game end

    /// <summary>
    /// Once the game is over the object stands still and stops fighting.
    /// </summary>
    protected void OnGameEnd(int value)
    {
        myAI?.SetTurnedOn(false);
        myMovement?.StopMovement();
    }

    protected void OnGameResult(GameResultEnum result, int value)
    {
        OnGameEnd(value);
    }

    #endregion

    #region Relays

    /// <summary>
    /// With no visual to time the hit, the shot lands at once with full damage.
    /// </summary>
    protected virtual void OnAttackStartEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (BaseAttackStartEvent != null)
        {
            BaseAttackStartEvent(attacker, point, target, OnAttackConnected);
        }
        else
        {
            OnAttackConnected?.Invoke(0, 1, Vector3.zero, null);
        }
    }

    private void OnTakeDamage(int damage, DamageType type)
    {
        TakeDamageEvent?.Invoke(damage, type);
    }

    private void OnEvaded()
    {
        IJustHaveEvaded?.Invoke("Miss");
    }

    private void OnCrit(int damage)
    {
        IJustHaveMadenCrit?.Invoke(damage);
    }

    private void OnAiStateChanged(AIStatesEnum from, AIStatesEnum to)
    {
        AiStateChanged?.Invoke(from, to);
    }

    #endregion

    public void TakeDamage(float damage, DamageType type)
    {
        myTarget?.TakeDamage(damage, type);
    }

    /// <summary>
    /// The target keeps the visual, which shows its effects.
    /// </summary>
    public void SetUnitVisual(IUnitVisual visual)
    {
        if (myTarget != null)
        {
            myTarget.MyUnitVisual = visual;
        }
    }

    public void SetAttackPoint(Transform point)
    {
        if (myTarget != null)
        {
            myTarget.AttackPoint = point;
        }
    }
}
