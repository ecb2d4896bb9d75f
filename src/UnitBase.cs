/*
 * Runs a pooled enemy unit. Init resets its state from UnitStats: health, armour, element and
 * shield go into the target, speed goes into the movement component, and the visual offset rotates
 * among three side-by-side slots. DieStart stops listening for game results, spawns Hydra children
 * unless the exit was reached, and broadcasts either an unspawn start or a death start. DieEnd
 * broadcasts the matching end, strips Buff components, clears souls and returns the unit to
 * UnitPoolSpawner. Shield events from the UnitTarget are raised again on the unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class UnitBase : Base
{
    #region Events
    
    public event Action OnShieldDamage;
    public event Action OnShieldDestroyed;
    public event Action OnShieldCreate;
    
    #endregion

    public int EnergyCollect
    {
        get { return stats.Energy; }
    }

    public UnitStats GetStats
    {
        get { return stats; }
    }

    public DefaultUnitVisual myVisual;

    public bool ReachedTheExit;

    [SerializeField]
    private UnitStats stats;
    public short WaveNum;

    public bool Unspawned;

    private float lastCheck;
    /// <summary>
    /// Sideways offset for the visual start position. visualOffsetCount is static, so successive
    /// Init calls across all units cycle through +0.45, 0 and -0.45.
    /// </summary>
    private const float delta = 0.45f;
    private static int visualOffsetCount = 0;

    [SerializeField]
    private Transform visualtStartPosition;

    /// <summary>
    /// Only HydraStats carry child stats; any other stats give null, and TrySpawnChilds then does
    /// nothing.
    /// </summary>
    private List<UnitStats> childs
    {
        get {
            return stats is HydraStats ? (stats as HydraStats).childs : null;
        } 
    }

    public override event Action<IBaseControl> DieStartEvent;

    public void DieOnReachedTheExit()
    {
        // Both flags are set before the target is killed, so DieStart and DieEnd take the unspawn
        // branch when they run and TrySpawnChilds skips the children.
        ReachedTheExit = true;
        Unspawned = true;
        if(myTarget != null) 
            myTarget.DieMotherFuckerDie();
    }

    public void MoveToExit()
    {
        if (myMovement != null)
        {
            IsExitMove = true;
            myMovement.FollowPath(null);
        }
    }

    [ExposeProperty]
    public bool HaveSoul => ((myTarget as UnitTarget)?.HasSoul).GetValueOrDefault();

    [ExposeProperty]
    public int Soul => (myTarget as UnitTarget).Soul;
    
    public bool HaveMaxSoul => Soul >= maxSoul;

    public int maxSoul => stats.MaxSoulCount;

    public List<SoulAI> soulsAi = new List<SoulAI>();
    
    public void AddSoul(SoulAI soulAI)
    {
        // The SoulAI is always added to the list, but the target's count goes up only below
        // stats.MaxSoulCount; with a maximum of 3 and Soul at 3 the count stays 3.
        soulsAi.Add(soulAI);
        if (!HaveMaxSoul)
        {
            (myTarget as UnitTarget).AddSoul();
        }
    }

    public void ClearSoul()
    {
        if (myTarget != null)
        {
            (myTarget as UnitTarget).ClearSoul();
        }
    }

    [ExposeProperty]
    public bool IsExitMove
    {
        // Reads false when there is no movement component. Setting true also restarts the path
        // with FollowPath(null), and the flag is copied to a UnitTarget when there is one.
        get { return (myMovement?.MoveToExit).GetValueOrDefault(); }
        set
        {
            if (myMovement != null)
            {
                myMovement.MoveToExit = value;
                if (value) myMovement.FollowPath(null);
            }

            if ((myTarget as UnitTarget) != null)
            {
                (myTarget as UnitTarget).IsMovingToExit = value;
            }
            
        }
    }

    protected override void DieStart(ITarget target)
    {
        Messenger<GameResultEnum, int>.RemoveListener("Game_Result", OnGameResult);
        Messenger<int>.RemoveListener("Game_End", OnGameEnd);

        // Children spawn before the broadcasts; DisableAll runs last, after DieStartEvent
        // subscribers have been told.
        TrySpawnChilds();
        if (Unspawned)
            Messenger<UnitBase>.Broadcast("UnspawnStart", this, MessengerMode.DONT_REQUIRE_LISTENER);
        else
            Messenger<IBaseInfo>.Broadcast("Object_Die_Start", this, MessengerMode.DONT_REQUIRE_LISTENER);
        
        DieStartEvent?.Invoke(this);

        DisableAll();
    }

    private void Update()
    {
        // Runs CheckMovement at most once every 10 seconds; because lastCheck starts at 0, the
        // first check runs on the first frame where Time.time is above 0.
        if (Time.time > lastCheck)
        {
            myMovement.CheckMovement();
            lastCheck = Time.time + 10f;
        }
    }


    private void TrySpawnChilds()
    {
        if (childs != null && !ReachedTheExit)
        {
            foreach (var child in childs)
            {
                // Each child stat spawns a pooled unit at this position in the same wave, and it
                // keeps heading for the exit if this unit was.
                var unit = UnitPoolSpawner.Link.SpawnUnitInPosition(child, WaveNum, null, 0, transform.position,
                    IsExitMove, true, true);
            }
        }
    }

    public override void DieEnd()
    {
        // An exception from the broadcasts, the listener removal or the buff destruction is only
        // logged, so souls are still cleared and the unit still goes back to the pool.
        try
        {
        
            if (Unspawned)
                Messenger<UnitBase>.Broadcast("UnspawnEnd", this, MessengerMode.DONT_REQUIRE_LISTENER);
            else
                Messenger<UnitBase>.Broadcast("Object_Die_End", this);
        
            Messenger<GameResultEnum, int>.RemoveListener("Game_Result", OnGameResult);
            Messenger<int>.RemoveListener("Game_End", OnGameEnd);
        
        
            Buff[] buffs = GetComponents<Buff>();

            foreach (Buff buff in buffs)
            {
                // DestroyImmediate removes the buffs now rather than at the end of the frame, so
                // the pooled object carries none of them back.
                if (buff != null) DestroyImmediate(buff);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        soulsAi.Clear();
        ClearSoul();

        UnitPoolSpawner.Link.CollectUnit(this);
    }

    /// <summary>
    /// Resets pooled state; stats may be null, in which case the target, speed and model are left
    /// as they are.
    /// </summary>
    public void Init(UnitStats stats, short waveNum, bool needStartMove = true)
    {
        Unspawned = false;
        WaveNum = waveNum;
        this.stats = stats;
        _myObjectType = ObjectType.UNIT;
        _objectId = "Unit";
        _timeMax = -1;
        _hasFly = false;
        rangeOfView = 0;
        _level = 0;
        // Components are looked up once and kept across pooled reuses.
        if(myTarget == null) myTarget = GetComponent<ITarget>();
            
        // When stats is given, the target must also be a UnitTarget, because the cast results are
        // used directly. HP starts at MaxHp and armour at 0, and the shield starts full only when
        // HasShield is set.
        if (myTarget is BasicTarget && (stats != null))
        {
            (myTarget as BasicTarget).MaxHP = stats.MaxHp;
            (myTarget as BasicTarget).HP = stats.MaxHp;
            (myTarget as BasicTarget).MyArmorType = stats.UnitArmorType;
            (myTarget as UnitTarget).MyElement = stats.MyElement;
            (myTarget as UnitTarget).MaxShield = stats.MaxShield;
            (myTarget as UnitTarget).ShieldCount = stats.HasShield ? (int) stats.MaxShield : 0;
            (myTarget as BasicTarget).Armor = 0;
        }

        if (myMovement == null) myMovement = GetComponent<IMovement>();
        if (stats != null) myMovement.MoveSpeed = stats.MoveSpeed;
        IsExitMove = false;
        ClearSoul();
        // Inactive objects skip the stuck check; Awake follows the same rule.
        if(gameObject.activeInHierarchy)
            StartMovementCheck();

        if (visualtStartPosition != null && needStartMove)
        {
            visualtStartPosition.localPosition = 
                visualOffsetCount == 0 ? new Vector3(delta, 0, 0) : 
                visualOffsetCount == 1 ? Vector3.zero : new Vector3(-delta, 0, 0);

            // Wraps after three uses, so the fourth unit reuses the +0.45 offset.
            visualOffsetCount ++;
            if (visualOffsetCount >= 3) visualOffsetCount = 0;
        }
        if (stats != null) MyModel.ActivateModel(stats.model, stats.Level);
    }

    private IEnumerator check;
    private void StartMovementCheck()
    {
        // Stops any earlier check so only one runs per unit.
        if (check != null) 
            StopCoroutine(check);
        check = CheckMoveMent();
        StartCoroutine(check);
    }

    private Vector3 startPosition = Vector3.zero;

    private IEnumerator CheckMoveMent()
    {
        // Compares exact positions half a second apart; a unit that has not moved only logs an
        // error.
        startPosition = transform.position;
        yield return new WaitForSeconds(0.5f);
        if (startPosition == transform.position)
        {
            DontStart();
        }
        
    }

    private void DontStart()
    {
        Debug.LogError("don't walk" + transform.position);
    }

    public override void Awake()
    {
        base.Awake();
        MyModel = GetComponentInChildren<DefaultUnitVisual>();
        if(gameObject.activeInHierarchy)
            StartMovementCheck();
    }

    private DefaultUnitVisual MyModel;
    private bool AutoActivation;

    public void SpawnItselfStart(int side, Vector3 vector3, MyPath path, bool autoActivation = false)
    {
        AutoActivation = autoActivation;
        // The target cannot be attacked while spawning; SpawnEnd turns this back on and resets
        // ReachedTheExit for reuse.
        myTarget.EnabledToAttack = false;
        base.SpawnItselfStart(side, vector3, path);
    }

    public override void SpawnEnd()
    {
        base.SpawnEnd();
        myTarget.EnabledToAttack = true;
        ReachedTheExit = false;
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // The target must be a UnitTarget here; OnDestroy removes the same three handlers.
        if (myTarget != null)
        {
            (myTarget as UnitTarget).OnShieldDamage += OnShieldDamageRelay;
            (myTarget as UnitTarget).OnShieldDestroyed += OnShieldDestroyedRelay;
            (myTarget as UnitTarget).OnShieldCreate += OnShieldCreateRelay;
        }
    }

    private void OnShieldCreateRelay()
    {
        OnShieldCreate?.Invoke();
    }

    private void OnShieldDestroyedRelay()
    {
        OnShieldDestroyed?.Invoke();
    }

    private void OnShieldDamageRelay()
    {
        OnShieldDamage?.Invoke();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (myTarget != null)
        {
            (myTarget as UnitTarget).OnShieldDamage -= OnShieldDamageRelay;
            (myTarget as UnitTarget).OnShieldDestroyed -= OnShieldDestroyedRelay;
            (myTarget as UnitTarget).OnShieldCreate -= OnShieldCreateRelay;
        }
    }
}
