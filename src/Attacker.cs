/*
 * Tracks enemy targets inside a firing band and deals timed, possibly critical, damage to them.
 * Two trigger relays define the band: entering the max-range relay or leaving the min-range relay
 * adds a target, and the reverse removes it. Each target is sorted into an attackable or a
 * non-attackable list by CanPossiblyAttack and moved between the lists as its state changes. An
 * attack starts a reload coroutine and hands a callback to the AttackStartEvent listeners. When
 * they call it back, damage lands at once or is spread over a duration, on one target and/or an
 * area around a point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Attacker : MonoBehaviour, IAttacker, IAttackerInfo
{
    #region Properties

    /// <summary>
    /// Enemy targets in the band that currently pass CanPossiblyAttack; the list is created in
    /// Start, so it is null before then.
    /// </summary>
    public List<ITarget> TargetsInRangeThatCouldBeAttacked;
    /// <summary>
    /// Enemy targets in the band that fail CanPossiblyAttack; OnTargetStateChanged moves them
    /// across when that changes.
    /// </summary>
    public List<ITarget> TargetsInRangeThatCouldNotBeAttacked;

    /// <summary>
    /// Cap for AttackSpeed; speed set above it is held back in _dopAttackSpeed rather than lost.
    /// </summary>
    [SerializeField] private float MaxAttackSpeed = 3000;

    //Damage calculation
    [SerializeField] protected float _attackSpeed;
    [SerializeField] private AttackType _myAttackType;
    [SerializeField] private TargetType _myTargetType;
    [SerializeField] private DamageType _myDamageType;

    [SerializeField] private float _aoeRange;

    [SerializeField] private float _damage;
    [SerializeField] protected float critChance;
    [SerializeField] protected float critMultiplier;
    /// <summary>
    /// Handle of the running reload wait, kept so Die_Uninit can stop it.
    /// </summary>
    private Coroutine Reloading;
    [SerializeField] private string[] effects;

    //Range
    [SerializeField] private ViewRelay MaxRangeRelay;
    [SerializeField] private ViewRelay MinRangeRelay;

    /// <summary>
    /// Start time of the latest continuous attack. Both DoContiniusDamage coroutines read it for
    /// their deadline, so starting a newer continuous attack moves the deadline of any that are
    /// still running.
    /// </summary>
    protected float lastAttackStartTime = 0;
    protected float lastAttackTotalDamage = 0;

    #endregion

    public bool ReadyToFire
    {
        get { return _readyToFire; }
        // Raises ReadyToFireEvent only on a change from false to true.
        private set
        {
            if (_readyToFire != value)
            {
                _readyToFire = value;
                if (_readyToFire && ReadyToFireEvent != null)
                {
                    ReadyToFireEvent(this);
                }
            }
        }
    }

    #region Attack Stats

    /// <summary>
    /// Seconds between shots: speed 50 gives 100 / 50 = 2 s. Speed 0 gives positive infinity in
    /// float division.
    /// </summary>
    public float AttackDelay
    {
        get { return 100 / AttackSpeed; }
    }

    public float Damage
    {
        get { return _damage; }
        set { _damage = value; }
    }

    public float CritChance
    {
        get { return critChance; }
        set { critChance = value; }
    }

    public float CritMultiplier
    {
        get { return critMultiplier; }
        set { critMultiplier = value; }
    }

    /// <summary>
    /// Equals Damage * AttackSpeed / 100, without crits: damage 20 at speed 50 gives 20 / 2 = 10.
    /// </summary>
    public float DPS
    {
        get { return Damage / AttackDelay; }
    }

    public bool AttackSpeedIsMax
    {
        get { return AttackSpeed == MaxAttackSpeed; }
    }

    public virtual float AttackSpeed
    {
        get { return _attackSpeed; }
        // With MaxAttackSpeed 3000, setting 3500 stores 3000 and banks 500. Setting 2800 next
        // gives 2800 + 500 = 3300, which is over the cap, so 200 of the bank is used and 300
        // stays, leaving speed at 3000. Setting 2000 after that gives 2300 and empties the bank.
        set
        {
            if (value > MaxAttackSpeed)
            {
                _dopAttackSpeed += value - MaxAttackSpeed;
                _attackSpeed = MaxAttackSpeed;
            }
            else if (value < MaxAttackSpeed && _dopAttackSpeed > 0)
            {
                if (MaxAttackSpeed >= value + _dopAttackSpeed)
                {
                    _attackSpeed = value + _dopAttackSpeed;
                    _dopAttackSpeed = 0;
                }
                else
                {
                    _dopAttackSpeed -= MaxAttackSpeed - value;
                    _attackSpeed = MaxAttackSpeed;
                }
            }
            else
            {
                _attackSpeed = value;
            }
        }
    }

    public AttackType MyAttackType
    {
        get { return _myAttackType; }
    }

    public TargetType MyTargetType
    {
        get { return _myTargetType; }
    }

    public DamageType MyDamageType
    {
        get { return _myDamageType; }
    }

    [ExposeProperty]
    public float MaxRange
    {
        get
        {
            if (MaxRangeRelay != null)
            {
                return MaxRangeRelay.Range;
            }

            return 0;
        }
        // A positive value creates the relay child inactive, and OnSpawnEnd activates it. A zero
        // or negative value with no relay is ignored, and the getter keeps returning 0.
        set
        {
            if (MaxRangeRelay == null && value > 0)
            {
                GameObject go = new GameObject("MaxRangeRelay");
                go.layer = 2;
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.SetActive(false);
                MaxRangeRelay = go.AddComponent<ViewRelay>();
            }

            if (MaxRangeRelay != null)
            {
                MaxRangeRelay.Range = value;
            }
        }
    }

    [ExposeProperty]
    public float MinRange
    {
        get
        {
            if (MinRangeRelay != null)
            {
                return MinRangeRelay.Range;
            }

            return 0;
        }
        // Creates its relay the same way as MaxRange; SubscribeToEvents wires this relay's events
        // in reverse.
        set
        {
            if (MinRangeRelay == null && value > 0)
            {
                GameObject go = new GameObject("MinRange");
                go.layer = 2;
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.SetActive(false);
                MinRangeRelay = go.AddComponent<ViewRelay>();
            }

            if (MinRangeRelay != null)
            {
                MinRangeRelay.Range = value;
            }
        }
    }

    public float AOERange
    {
        get { return _aoeRange; }
        set { _aoeRange = value; }
    }

    /// <summary>
    /// Team id compared with ITarget.Side; targets on the same side are never tracked or damaged.
    /// </summary>
    public int Side { get; private set; }

    public string GunName { get { return gameObject.name; } }

    #endregion

    #region Events

    /// <summary>
    /// Arg1 = Attacker
    /// Arg2 = Target in range
    /// </summary>
    public event Action<IAttacker, ITarget> TargetGoOutOfRange;

    /// <summary>
    /// Arg1 = Total crit damage
    /// </summary>
    public event Action<int> IJustHaveMadenCrit;

    /// <summary>
    /// Raised when the attacker becomes ready to fire
    /// </summary>
    public event Action<IAttacker> ReadyToFireEvent;

    #endregion


    /// <summary>
    /// Subscribes only to the relays that exist now, so relays must be created by Init or the range
    /// setters before Start to report triggers here.
    /// </summary>
    public virtual void Start()
    {
        ReadyToFire = true;
        TargetsInRangeThatCouldBeAttacked = new List<ITarget>();
        TargetsInRangeThatCouldNotBeAttacked = new List<ITarget>();
        SubscribeToEvents();
    }

    /// <summary>
    /// A target in neither list is ignored. Becoming unattackable raises TargetGoOutOfRange, and
    /// becoming attackable raises TargetInRange.
    /// </summary>
    private void OnTargetStateChanged(ITarget target)
    {
        if (!CanPossiblyAttack(target) && TargetsInRangeThatCouldBeAttacked.Contains(target))
        {
            TargetsInRangeThatCouldBeAttacked.Remove(target);
            TargetsInRangeThatCouldNotBeAttacked.Add(target);
            if (TargetGoOutOfRange != null)
            {
                TargetGoOutOfRange(this, target);
            }
        }
        else if (CanPossiblyAttack(target) && TargetsInRangeThatCouldNotBeAttacked.Contains(target))
        {
            TargetsInRangeThatCouldNotBeAttacked.Remove(target);
            TargetsInRangeThatCouldBeAttacked.Add(target);
            if (TargetInRange != null)
            {
                TargetInRange(this, target);
            }
        }
    }

    /// <summary>
    /// Stops listening to the dying target and drops it from whichever list holds it; only a
    /// removal from the attackable list is announced.
    /// </summary>
    private void OnTargetDieEvent(ITarget target)
    {
        target.DieStartEvent -= OnTargetDieEvent;
        target.StateChangedEvent -= OnTargetStateChanged;
        if (TargetsInRangeThatCouldBeAttacked.Contains(target))
        {
            TargetsInRangeThatCouldBeAttacked.Remove(target);
            if (TargetGoOutOfRange != null)
            {
                TargetGoOutOfRange(this, target);
            }
        }
        else if (TargetsInRangeThatCouldNotBeAttacked.Contains(target))
        {
            TargetsInRangeThatCouldNotBeAttacked.Remove(target);
        }
    }

    /// <summary>
    /// Also runs when a target enters the min-range relay. Colliders without an ITarget and
    /// same-side targets are skipped, matching OnTriggerEnter.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        ITarget target = other.GetComponent<ITarget>();
        if (target == null)
        {
            return;
        }

        if (target.Side != Side)
        {
            target.DieStartEvent -= OnTargetDieEvent;
            target.StateChangedEvent -= OnTargetStateChanged;
            if (TargetsInRangeThatCouldBeAttacked.Contains(target))
            {
                TargetsInRangeThatCouldBeAttacked.Remove(target);
                if (TargetGoOutOfRange != null)
                {
                    TargetGoOutOfRange(this, target);
                }
            }
            else if (TargetsInRangeThatCouldNotBeAttacked.Contains(target))
            {
                TargetsInRangeThatCouldNotBeAttacked.Remove(target);
            }
        }
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    /// <summary>
    /// Arg - duration, percentage
    /// Arg2 - target point
    /// </summary>
    public virtual event Action<IAttacker, Vector3, ITarget, Action<float, float, Vector3, ITarget>>
        AttackStartEvent;

    public Action OnAttackStoped { get; protected set; }

    public GameObject myGameobject
    {
        get { return gameObject; }
    }

    public float ProbabilityOfShutDown { get; set; }

    public float BaseDamage { get; set; }

    public float BaseAttackSpeed { get; set; }

    public float BaseRange { get; set; }

    /// <summary>
    /// Arg1 - attacker
    /// Arg2 - target
    /// </summary>
    public event Action<IAttacker, ITarget> TargetInRange;

    /// <summary>
    /// Init event on spawn end
    /// </summary>
    public void OnSpawnEnd()
    {
        // The relays are created inactive, so trigger events start only once this activates them.
        if (MaxRangeRelay != null)
        {
            MaxRangeRelay.gameObject.SetActive(true);
        }

        if (MinRangeRelay != null)
        {
            MinRangeRelay.gameObject.SetActive(true);
        }
    }

    public void Die_Uninit()
    {
        // Stopping the reload would leave ReadyToFire false, so it is set back to true, which
        // raises ReadyToFireEvent.
        if (Reloading != null)
        {
            StopCoroutine(Reloading);
            ReadyToFire = true;
        }

        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Removes the same handler pairs SubscribeToEvents added, including the swapped min-range
    /// ones, and detaches from every tracked target; both lists keep their contents.
    /// </summary>
    protected virtual void UnsubscribeFromEvents()
    {
        if (MaxRangeRelay != null)
        {
            MaxRangeRelay.OnTriggerEnterRelayed -= OnTriggerEnter;
            MaxRangeRelay.OnTriggerExitRelayed -= OnTriggerExit;
        }

        if (MinRangeRelay != null)
        {
            MinRangeRelay.OnTriggerEnterRelayed -= OnTriggerExit;
            MinRangeRelay.OnTriggerExitRelayed -= OnTriggerEnter;
        }

        foreach (var t in TargetsInRangeThatCouldBeAttacked)
        {
            t.DieStartEvent -= OnTargetDieEvent;
            t.StateChangedEvent -= OnTargetStateChanged;
        }

        foreach (var t in TargetsInRangeThatCouldNotBeAttacked)
        {
            t.DieStartEvent -= OnTargetDieEvent;
            t.StateChangedEvent -= OnTargetStateChanged;
        }
    }

    /// <summary>
    /// Range goes through the MaxRange and MinRange setters so relays are created for positive
    /// values, while _attackSpeed is written directly and skips the cap in AttackSpeed.
    /// </summary>
    public void Init(AttackStats stats 
                                 )
    {
        _damage = stats.Damage;
        _attackSpeed = stats.AttackSpeed;
        _myAttackType  = stats.MyAttackType;
        _myDamageType = stats.MyDamageType;
        MaxRange = stats.Range;
        MinRange = stats.MinRange;
        _aoeRange = stats.AOERange;
        critChance = stats.CritChance;
        critMultiplier = stats.CritMultiplier;

        effects = stats.Effects;
        _myTargetType = stats.TargetType;
    }

    /// <summary>
    /// Min-range events are swapped: entering the inner zone removes a target as if it had left,
    /// and leaving it adds the target back, so only targets between MinRange and MaxRange are
    /// tracked.
    /// </summary>
    protected virtual void SubscribeToEvents()
    {
        if (MaxRangeRelay != null)
        {
            MaxRangeRelay.OnTriggerEnterRelayed += OnTriggerEnter;
            MaxRangeRelay.OnTriggerExitRelayed += OnTriggerExit;
        }

        if (MinRangeRelay != null)
        {
            MinRangeRelay.OnTriggerEnterRelayed += OnTriggerExit;
            MinRangeRelay.OnTriggerExitRelayed += OnTriggerEnter;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other == null)
        {
            return;
        }

        ITarget target = other.GetComponent<ITarget>();
        if (target == null)
        {
            return;
        }
        // Both subscriptions added here are removed on exit, on death or in Die_Uninit.
        if (target.Side != Side)
        {
            target.DieStartEvent += OnTargetDieEvent;
            target.StateChangedEvent += OnTargetStateChanged;
            if (CanPossiblyAttack(target))
            {
                TargetsInRangeThatCouldBeAttacked.Add(target);
                if (TargetInRange != null)
                {
                    TargetInRange(this, target);
                }
            }
            else
            {
                TargetsInRangeThatCouldNotBeAttacked.Add(target);
            }
        }
    }

    /// <summary>
    /// Fires only when ready and only at an enemy that accepts attacks. With no AttackStartEvent
    /// listener, no reload starts and no damage is dealt, yet true is still returned.
    /// </summary>
    public virtual bool Attack(ITarget target)
    {
        if (ReadyToFire && target != null && target.Side != Side && target.EnabledToAttack)
        {
            if (AttackStartEvent != null)
            {
                // Damage is fixed at firing time, but the crit roll happens later in the callback.
                Reload();
                float damage = CalculateDamage();
                // The listener calls this when the shot lands, passing a duration, a damage
                // multiplier, an impact point and an optional replacement target.
                Action<float, float, Vector3, ITarget> OnAttackConnected =
                    (duration, percentage, point, replaceTarget) =>
                        OnAttackConnectedTemplate(target, damage, duration, percentage, point, replaceTarget);
                AttackStartEvent(this, target.GlobalPosition, target, OnAttackConnected);
            }

            return true;
        }

        return false;
    }

    #region Attack Stages

    protected void OnAttackConnectedTemplate(ITarget target, float damage, float duration, float percentage,
                                             Vector3 point, ITarget replaceTarget)
    {
        if (replaceTarget != null)
        {
            target = replaceTarget;
        }

        float fullPercentage = percentage;

        // Random.value lies in [0, 1], so critChance 0.25 crits about a quarter of the time. The
        // event reports damage times critMultiplier, without the percentage.
        if (critChance > 0 && critChance >= Random.value)
        {
            fullPercentage *= critMultiplier;
            if (IJustHaveMadenCrit != null)
                IJustHaveMadenCrit((int)(damage * critMultiplier));
        }


        // Vector3.zero means hit the target itself; any other point means damage only the area
        // around that point.
        if (point == Vector3.zero)
        {
            if (duration <= 0)
            {
                RawAttack(damage, target, fullPercentage);

                // The splash passes the target as alreadyDamagedTarget, so the target is not hit a
                // second time.
                if (AOERange != 0)
                {
                    try
                    {
                        RawAoEAttack(damage, target.GlobalPosition, fullPercentage, target);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("attack Failed somehow" + ex);
                    }
                }
            }
            else
            {
                // The damage is spread over the duration: 30 damage over 3 s becomes 10 per
                // second.
                lastAttackStartTime = Time.time;
                lastAttackTotalDamage = damage * fullPercentage;
                Coroutine coroutine =
                    StartCoroutine(DoContiniusDamage(damage / duration, target, fullPercentage, duration));
                OnAttackStoped = delegate { };
            }
        }
        else
        {
            if (duration <= 0)
            {
                // A point hit with no duration deals damage only when AOERange is nonzero.
                if (AOERange != 0)
                {
                    try
                    {
                        RawAoEAttack(damage, point, fullPercentage);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("attack Failed somehow " + ex);
                    }
                }
            }
            else
            {
                lastAttackStartTime = Time.time;
                lastAttackTotalDamage = damage * fullPercentage;
                Coroutine coroutine =
                    StartCoroutine(DoContiniusDamage(
                                       damage / duration, point, null, fullPercentage, duration, null, null));
                OnAttackStoped = delegate { };
            }
        }
    }

    /// <summary>
    /// Each fixed step deals dps times the elapsed time, capped by what remains of dps * duration;
    /// with dps 10, a 0.02 s step deals 0.2 before percentage. The coroutine stops early once the
    /// target is null or at 0 HP.
    /// </summary>
    protected IEnumerator DoContiniusDamage(float dps, ITarget target, float percentage,
                                            float duration = float.MaxValue)
    {
        float lastTime = Time.time;
        float attackTotalDamage = dps * duration;
        while (Time.time < lastAttackStartTime + duration)
        {
            yield return new WaitForFixedUpdate();
            if (target == null || target.HP <= 0)
            {
                yield break;
            }

            float dmg = dps * (Time.time - lastTime);
            dmg = Mathf.Min(dmg, attackTotalDamage);
            RawAttack(dmg, target, percentage);
            if (AOERange != 0)
            {
                try
                {
                    RawAoEAttack(dmg, target.GlobalPosition, percentage, target);
                }
                catch
                {
                    Debug.LogError("Error happened during AoeAttack");
                }
            }

            attackTotalDamage -= dmg;
            lastTime = Time.time;
        }

        if (target == null || target.HP <= 0)
        {
            yield break;
        }

        // Steps stop at the deadline, so whatever total is left is dealt in one hit here.
        if (attackTotalDamage > 0)
        {
            RawAttack(attackTotalDamage, target, percentage);
            if (AOERange != 0)
            {
                try
                {
                    RawAoEAttack(attackTotalDamage, target.GlobalPosition, percentage, target);
                }
                catch
                {
                    Debug.LogError("Error happened during AoeAttack");
                }
            }
        }
    }

    /// <summary>
    /// Area version of the coroutine above, with no target check; the leftover is flushed whenever
    /// it is zero or more.
    /// </summary>
    protected IEnumerator DoContiniusDamage(float dps, Vector3 targetPoint, ITarget alreadyDamagedTarget,
                                            float percentage, float duration = float.MaxValue,
                                            Transform point1 = null,
                                            Transform point2 = null)
    {
        float lastTime = Time.time;
        float attackTotalDamage = dps * duration;
        while (Time.time < lastAttackStartTime + duration)
        {
            yield return new WaitForFixedUpdate();
            float dmg = dps * (Time.time - lastTime);
            dmg = Mathf.Min(dmg, attackTotalDamage);
            RawAoEAttack(dmg, targetPoint, percentage, alreadyDamagedTarget, point1, point2);
            attackTotalDamage -= dmg;
            lastTime = Time.time;
        }

        if (attackTotalDamage >= 0)
        {
            RawAoEAttack(attackTotalDamage, targetPoint, percentage, alreadyDamagedTarget, point1, point2);
            attackTotalDamage = 0;
        }
    }

    #endregion

    /// <summary>
    /// Every hit passes through here, which re-checks side and EnabledToAttack and scales damage by
    /// percentage.
    /// </summary>
    protected virtual void RawAttack(float damage, ITarget target, float percentage)
    {
        if (target.Side != Side && target.EnabledToAttack)
        {
            target.TakeDamage(damage * percentage, MyDamageType);
        }
    }

    protected void RawAoEAttack(float damage, Vector3 targetPoint, float percentage, ITarget alreadyDamagedTarget = null,
                                Transform point1 = null, Transform point2 = null)
    {
        // With no transforms, both capsule ends are targetPoint, giving a sphere of radius
        // AOERange; the mask 1 << 9 limits the query to layer 9.
        Collider[] cols = Physics.OverlapCapsule(point1 != null ? point1.position : targetPoint,
                                                 point2 != null ? point2.position : targetPoint, AOERange,
                                                 1 << 9);

        foreach (var col in cols)
        {
            ITarget targ = col.GetComponent<ITarget>();

            if (alreadyDamagedTarget != null && targ == alreadyDamagedTarget)
            {
                continue;
            }

            // ignoreInvisible is true, so splash damage reaches invisible targets that tracking
            // skips.
            if (targ != null && CanPossiblyAttack(targ, true))
            {
                RawAttack(damage, targ, percentage);
            }
        }
    }

    public bool Attack(Vector3 targetPoint, ITarget alreadyDamagedTarget = null)
    {
        return Attack(targetPoint, null, null, alreadyDamagedTarget);
    }

    /// <summary>
    /// Requires a nonzero AOERange. Its callback ignores the point and replaceTarget it is given,
    /// rolls damage only when called, and always uses targetPoint and the captured transforms.
    /// </summary>
    public bool Attack(Vector3 targetPoint, Transform point1, Transform point2, ITarget alreadyDamagedTarget = null)
    {
        if (ReadyToFire && AOERange != 0)
        {
            if (AttackStartEvent != null)
            {
                Reload();
                Action<float, float, Vector3, ITarget> OnAttackConnected = (duration, percentage, point, replaceTarget) =>
                {
                    float fullPercentage = percentage;
                    float damage = CalculateDamage() * percentage;
                    if (critChance > 0 && critChance >= Random.value)
                    {
                        fullPercentage *= critMultiplier;
                        if (IJustHaveMadenCrit != null)
                            IJustHaveMadenCrit((int) (damage * critMultiplier));

                    }

                    if (duration <= 0)
                    {
                        // When both transforms are given, the capsule runs between them and no
                        // target is excluded.
                        RawAoEAttack(damage, targetPoint, fullPercentage,
                                                point1 != null && point2 != null ? null : alreadyDamagedTarget, point1,
                                                point2);
                    }
                    else
                    {
                        lastAttackStartTime = Time.time;
                        lastAttackTotalDamage = damage;
                        Coroutine coroutine;
                        if (point1 != null && point2 != null)
                        {
                            coroutine = StartCoroutine(DoContiniusDamage(damage / duration, targetPoint, null,
                                                                         fullPercentage, duration, point1, point2));
                        }
                        else
                        {
                            coroutine = StartCoroutine(DoContiniusDamage(damage / duration, targetPoint,
                                                                         alreadyDamagedTarget, fullPercentage, duration,
                                                                         point1, point2));
                        }

                        OnAttackStoped = delegate { };
                    }
                };
                AttackStartEvent(this, targetPoint, alreadyDamagedTarget, OnAttackConnected);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Lets subclasses raise AttackStartEvent, since C# only lets the declaring class invoke an
    /// event.
    /// </summary>
    protected void AttackStartEventRelay(Vector3 targetPoint, ITarget alreadyDamagedTarget,
                                         Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (AttackStartEvent != null)
        {
            AttackStartEvent(this, targetPoint, alreadyDamagedTarget, OnAttackConnected);
        }
    }

    /// <summary>
    /// AttackDelay is read when the wait begins, so a speed change during a reload takes effect on
    /// the next one.
    /// </summary>
    protected void Reload()
    {
        ReadyToFire = false;
        Reloading = StartCoroutine(DelayPerAttacks());
    }


    private IEnumerator DelayPerAttacks()
    {
        yield return new WaitForSeconds(AttackDelay);
        ReadyToFire = true;
    }

    [SerializeField] private bool _readyToFire;
    /// <summary>
    /// Speed above MaxAttackSpeed that the AttackSpeed setter holds back and returns when the speed
    /// drops.
    /// </summary>
    private float _dopAttackSpeed;

    /// <summary>
    /// Base damage only; callers apply crits and percentages.
    /// </summary>
    protected float CalculateDamage()
    {
        return Damage;
    }

    /// <summary>
    /// Checks run in order and the first failure returns false: null, not attackable, invisible
    /// unless ignored, same side, then an air or ground mismatch. The TargetType filter comes last,
    /// where BUILDINGS accepts barrack, castle or tower and UNITS accepts infantry or panzer.
    /// </summary>
    public bool CanPossiblyAttack(ITarget target, bool ignoreInvisible = false)
    {
        if (target == null)
        {
            return false;
        }

        if (!target.EnabledToAttack)
        {
            return false;
        }

        if (target.IsInvisible && !ignoreInvisible)
        {
            return false;
        }

        if (target.Side == Side)
        {
            return false;
        }

        if (MyAttackType == AttackType.GROUND && target.HasFly)
        {
            return false;
        }

        if (MyAttackType == AttackType.AIR && !target.HasFly)
        {
            return false;
        }

        if (MyTargetType != TargetType.ALL)
        {
            if (MyTargetType == TargetType.BUILDINGS)
            {
                if (target.TargetType != ObjectType.BARRACK && target.TargetType != ObjectType.CASTLE &&
                    target.TargetType != ObjectType.TOWER)
                {
                    return false;
                }
            }
            else if (MyTargetType == TargetType.UNITS)
            {
                if (target.TargetType != ObjectType.INFANTRY && target.TargetType != ObjectType.PANZER)
                {
                    return false;
                }
            }
            else if (MyTargetType == TargetType.INFANTRY)
            {
                if (target.TargetType != ObjectType.INFANTRY)
                {
                    return false;
                }
            }
            else if (MyTargetType == TargetType.PANZER)
            {
                if (target.TargetType != ObjectType.PANZER)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public bool IsInRange(ITarget target)
    {
        return (TargetsInRangeThatCouldBeAttacked.Contains(target));
    }

    public float SqrRangeToTarget(ITarget target)
    {
        // Equals(null) also catches a destroyed Unity object hidden behind the interface.
        if (target == null || target.Equals(null))
        {
            return -1;
        }

        // Both points are taken in the grandparent's local space, so this needs both a parent and
        // a grandparent transform.
        Vector3 closestPoint =
            transform.parent.parent.InverseTransformPoint(
                target.targetCollider.ClosestPointOnBounds(transform.parent.position));

        return (closestPoint - transform.parent.localPosition).sqrMagnitude;
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing attackable is tracked.
    /// </summary>
    public ITarget[] TargetsInRange()
    {
        if (TargetsInRangeThatCouldBeAttacked == null)
        {
            return null;
        }

        if (TargetsInRangeThatCouldBeAttacked.Count == 0)
        {
            return null;
        }

        return TargetsInRangeThatCouldBeAttacked.ToArray();
    }
}
