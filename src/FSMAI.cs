using DG.Tweening.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FSMAI : MonoBehaviour, IUnitAI
{
	public List<ITarget> SeenTargets;
    #region LocalVariables

    /// <summary>
    /// State objects are static and shared by every FSMAI, so they must hold no per-unit data; all
    /// context comes through the fSMAI argument.
    /// </summary>
    static AttackingState attackingState = new AttackingState();
    static HomingTargetState homingTargetState = new HomingTargetState();
    static PathMovementState pathMovementState = new PathMovementState();
    static TurnedOFFState turnedOFFState = new TurnedOFFState();

    protected AIStatesEnum lastActivState = AIStatesEnum.TurnedOffState;

    protected AIState _currentState;

    protected ITarget myTarget;
    public IMovement myMovement;
    public IAttacker[] myAttackers;
    public ISpawner mySpawner;

    // Base distance to detect nearby target
    [SerializeField]
    protected ViewRelay myViewRelay;

    protected List<Action> UnlockSequence = new List<Action>();

    // If currTarget = null, then this Unit has no enemies in Line of Sight
    protected ITarget currTarget;

    // Which gonna attack
    public IAttacker bestGun;

    readonly float ViewK = 1.2f;
    public int Side { get; private set; }

    [SerializeField]
    bool _isWaitingForAnimationEnd;

    #endregion 

    #region FSMAI functions

    /// <summary>
    /// Switches state of AI, can be called to change state by itself
    /// </summary>
    /// <param name="aiState"></param>
    public virtual void SwitchState(AIStatesEnum aiState)
    {
        switch (aiState)
        {
            case AIStatesEnum.AttackState:
                lastActivState = GetAiState(CurrentState);
                CurrentState = attackingState;
                break;

            case AIStatesEnum.HomeTargetState:
                lastActivState = GetAiState(CurrentState);
                CurrentState = homingTargetState;
                break;

            case AIStatesEnum.PathMoveState:
                lastActivState = GetAiState(CurrentState);
                CurrentState = pathMovementState;
                break;

            case AIStatesEnum.TurnedOffState:
                lastActivState = GetAiState(CurrentState);
                CurrentState = turnedOFFState;
                break;

            case AIStatesEnum.None:
                return;
        }

        OnAiStateChanged();
    }

    // Event to call UI changes when AI State is changed - used in FSMAIUnit
    public event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

    /// <summary>
    /// Call this when AI State Changed to trigger listeners
    /// </summary>
    protected virtual void OnAiStateChanged()
    {
        AIStatesEnum aiState = GetAiState(CurrentState);
        if (aiState != AIStatesEnum.None)
        {
            // Listeners are only notified, and OnEnter only runs, when the state really changes.
            // Re-entering the same state does nothing.
            if (aiState != lastActivState)
            {
                if (StateChangedEvent != null)
                    StateChangedEvent(lastActivState, aiState);
                // The state returned by OnEnter is applied immediately, so entering a state can
                // hand over to another. This recurses until some OnEnter returns None or the state
                // does not change.
                SwitchState(CurrentState.OnEnter(lastActivState, this));
            }
                
        }
    }
    /// <summary>
    /// Returns AiState
    /// </summary>
    /// <param name="state">AiState</param>
    /// <returns></returns>
    public virtual AIStatesEnum GetAiState(AIState state)
    {
        if (state == null)
            return AIStatesEnum.None;
        else
        {
            if (state is AttackingState)
                return AIStatesEnum.AttackState;
            else if (state is HomingTargetState)
                return AIStatesEnum.HomeTargetState;
            else if (state is PathMovementState)
                return AIStatesEnum.PathMoveState;
            else if (state is TurnedOFFState)
                return AIStatesEnum.TurnedOffState;
            return AIStatesEnum.None;
        }
    }

    public virtual AIStatesEnum GetAiState()
    {
        return GetAiState(CurrentState);
    }


    public AIState CurrentState
    {
        get { return _currentState; }
        protected set { 
            // Setting the same or a null state is ignored, so OnExit runs once per real
            // transition, before the new state is stored.
            if (value != null && _currentState != value)
            {
                if (_currentState != null)
                    _currentState.OnExit(GetAiState(value), this);
                _currentState = value;
            }
        }
    }

    public ITarget CurrentTarget
    {
        get { return currTarget; }
        set
        {
            // Moves the StateChangedEvent subscription from the old target to the new one.
            // Clearing bestGun forces the caller to choose a weapon again.
            if (currTarget != null)
                currTarget.StateChangedEvent -= CurrTargetStateChanged;
            currTarget = value;
            if (currTarget != null)
                currTarget.StateChangedEvent += CurrTargetStateChanged;
            bestGun = null;
        }
    }

    /// <summary>
    /// Informats AI that it dies, used to handle animation of target dying
    /// </summary>
    /// <param name="target"></param>
    public virtual void DieStart(ITarget target)
    {
        myTarget.DieMotherFuckerDie();
    }

    /// <summary>
    /// The FSMAI uses this to get best target and gun
    /// Use this to preset method of target selection
    /// </summary>
    public virtual void FindBestTarget()
    {
        // Find target that is in range
        ITarget[] allTargets;
        ITarget currTargetTmp = null;
        IAttacker atkTmp = null;
        // Attackers are checked in priority order, shortest MaxRange first. The first one with a
        // target in range wins, and it keeps the current target if that target is among them.
        foreach (var atk in myAttackers)
        {
            allTargets = atk.TargetsInRange();
            if (allTargets != null)
            {
                if (allTargets.Contains(CurrentTarget))
                {
                    bestGun = atk;
                    return;
                }
                Array.Sort(allTargets, delegate (ITarget t1, ITarget t2)
                {
                    return atk.SqrRangeToTarget(t1).CompareTo(atk.SqrRangeToTarget(t2));
                });
                // The sort runs first, but a random index is picked over the whole array, so the
                // target is any in-range enemy, not the nearest one.
                CurrentTarget = allTargets[UnityEngine.Random.Range(0, allTargets.Length)];
                bestGun = atk;
                return;
            }
        }
        // If no target is in range, then they find any target that is SQRNearest
        float sqrNearest = float.MaxValue;
        if (SeenTargets != null && SeenTargets.Count != 0)
        {
            foreach (var t in SeenTargets)
            {
                if (t != null && t.Side != Side && t.EnabledToAttack)
                {
                    var atackers = AttackersWhoCanAttack(t, myAttackers);
                    foreach (var a in atackers)
                    {
                        // Squared distance minus squared max range is used to rank how close each
                        // weapon is to reaching the target. Negative means the target is already
                        // in range.
                        float a2t = a.SqrRangeToTarget(t) - a.MaxRange * a.MaxRange;
                        if (a2t < sqrNearest)
                        {
                            sqrNearest = a2t;
                            currTargetTmp = t;
                            atkTmp = a;
                        }
                    }
                }
            }
            // If no seen target is valid, both are set to null. If SeenTargets is empty, the
            // previous target and weapon are kept.
            CurrentTarget = currTargetTmp;
            bestGun = atkTmp;
        }
    }

    /// <summary>
    /// Performs UI upkeep when unit is dying
    /// </summary>
    public virtual void Die_Uninit()
    {
        SetTurnedOn(false);
        // Calls OnDestroy directly so event unsubscription happens at death; it will run again
        // when the object is really destroyed.
        OnDestroy();
    }
    #endregion

    #region LocalMethods

    /// <summary>
    /// Return attackers that can target given target
    /// </summary>
    /// <param name="target"></param>
    /// <param name="attackers"></param>
    /// <returns></returns>
    public IAttacker[] AttackersWhoCanAttack(ITarget target, IAttacker[] attackers)
    {
        List<IAttacker> atks = new List<IAttacker>();
        if (attackers != null && attackers.Length != 0)
        {
            foreach (var atk in attackers)
            {
                if (atk.CanPossiblyAttack(target))
                    atks.Add(atk);
            }
        }
        return atks.ToArray();
    }

    /// <summary>
    /// Returns attackers that can attack given target right now
    /// </summary>
    /// <param name="target"></param>
    /// <param name="attackers"></param>
    /// <returns></returns>
    IAttacker[] AttackersInRange(ITarget target, IAttacker[] attackers)
    {
        List<IAttacker> atks = new List<IAttacker>();
        if (attackers != null && attackers.Length != 0)
        {
            foreach (var atk in attackers)
            {
                if (atk.IsInRange(target))
                    atks.Add(atk);
            }
        }
        return atks.ToArray();
    }

    /// <summary>
    /// Turns on/off AI to switch its behavior
    /// turned = true => AI resumes work
    /// turned = false => AI is waiting
    /// </summary>
    /// <param name="turned"></param>
    public virtual void SetTurnedOn(bool turned)
    {
        enabled = turned;
        if (!turned)
        {
            _isWaitingForAnimationEnd = false;
            if (UnlockSequence != null)
                UnlockSequence.Clear();
            // Pending deferred events are dropped before switching off, so they do not replay
            // after the unit stops.
            SwitchState(AIStatesEnum.TurnedOffState);
        }
        else
        {
            SwitchState(AIStatesEnum.PathMoveState);
        }
    }

    /// <summary>
    /// When GameObject is destroyed unsubcribe Events
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (myViewRelay != null)
        {
            myViewRelay.OnTriggerEnterRelayed -= OnTriggerEnterCustom;
            myViewRelay.OnTriggerExitRelayed -= OnTriggerExitCustom;
        }
        if (myAttackers != null && myAttackers.Length != 0)
        {
            foreach (var atk in myAttackers)
            {
                atk.TargetInRange -= TargetInRange;
                atk.ReadyToFireEvent -= WhenMyAttackerReadyToAttack;
                atk.TargetGoOutOfRange -= SomeoneLeaveAttackRange;

            }
        }
        if (SeenTargets != null)
        {
            foreach (var t in SeenTargets)
            {
                // Unsubscribes from every seen target before the list is dropped, so dead units no
                // longer call back into this AI.
                t.DieStartEvent -= OnSeenTargetDieEvent;
            }
            SeenTargets = null;
        }
        CurrentTarget = null;
        UnlockSequence = null;
    }

    /// <summary>
    /// Subscribes SM to events
    /// </summary>

    protected virtual void SubscribeToEvents()
    {
        if (myViewRelay != null)
        {
            myViewRelay.OnTriggerEnterRelayed += OnTriggerEnterCustom;
            myViewRelay.OnTriggerExitRelayed += OnTriggerExitCustom;
        }
        if (myAttackers != null && myAttackers.Length != 0)
        {
            foreach (var atk in myAttackers)
            {
                atk.TargetInRange += TargetInRange;
                atk.ReadyToFireEvent += WhenMyAttackerReadyToAttack;
                atk.TargetGoOutOfRange += SomeoneLeaveAttackRange;

            }
        }
    }

    public void Start()
    {
        _isWaitingForAnimationEnd = false;
        if (SeenTargets != null)
            Debug.LogError(" ya ebal ves' karnaval");
        SeenTargets = new List<ITarget>();
        SubscribeToEvents();
    }

    /// <summary>
    /// Sort gunz
    /// </summary>
    /// <param name="myAttackers"></param>
    protected virtual void SortAttackersAccordingToPriority(IAttacker[] myAttackers)
    {
        Array.Sort(myAttackers, delegate (IAttacker a1, IAttacker a2) {
              // Sorts ascending by MaxRange, so the shortest-range weapon is asked first in
              // FindBestTarget.
              return a1.MaxRange.CompareTo(a2.MaxRange); //If t1 is less than t2, it returns -1, if t1 equals t2, it returns 0, and if t1 is greater than t2, it returns 1.
        });
    }

    /// <summary>
    /// Change CurrentTarget using Setter for current Target
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnterCustom(Collider other)
    {
        // Do nothing, if trigger is null or Collider is null
        if (other == null)
            return;
        // Do nothing, if there is no ITarget Component or target is position target
        ITarget seenTarget = other.GetComponent<ITarget>();
        if (seenTarget == null)
            return;

        // SeenTargets is updated even while waiting for an animation, so the list stays current;
        // only the state reaction is deferred.
        if (!SeenTargets.Contains(seenTarget))
        {
            SeenTargets.Add(seenTarget);
            seenTarget.DieStartEvent += OnSeenTargetDieEvent;
        }
            
        if (IsWaitingForAnimationEnd)
        {
            // While an animation runs, events are queued in UnlockSequence and replayed in order
            // when IsWaitingForAnimationEnd turns false.
            UnlockSequence.Add(() => { OnTriggerEnterCustom(other); });
            return;
        }
        SwitchState(CurrentState.OnTriggerEnter(other, this));
    }

    private void OnSeenTargetDieEvent(ITarget target)
    {
        if (SeenTargets != null)
            SeenTargets.Remove(target);
        target.DieStartEvent -= OnSeenTargetDieEvent;
    }

    void OnTriggerExitCustom(Collider other)
    {
        if (other == null)
            return;
        ITarget seenTarget = other.GetComponent<ITarget>();
        if (seenTarget == null)
            return;
        if (SeenTargets.Contains(seenTarget))
        {
            SeenTargets.Remove(seenTarget);
            seenTarget.DieStartEvent -= OnSeenTargetDieEvent;
        }
        if (IsWaitingForAnimationEnd)
        {
            UnlockSequence.Add(() => { OnTriggerExitCustom(other); });
            return;
        }
        SwitchState(CurrentState.OnTriggerExit(other, this));
    }

    /// <summary>
    /// When a target leaves the range of some Attacker, let the current state decide
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="target"></param>
    protected void SomeoneLeaveAttackRange(IAttacker attacker, ITarget target)
    {
        // Unlike the other handlers, a leave-range event during an animation is dropped, not
        // queued.
        if (IsWaitingForAnimationEnd)
            return;
        SwitchState(CurrentState.SomeoneLeaveAttackRange(attacker, target, this));
    }

    /// <summary>
    /// Change Target if current Target dies
    /// </summary>
    /// <param name="attacker"></param>
    protected void WhenMyAttackerReadyToAttack(IAttacker attacker)
    {
        if (IsWaitingForAnimationEnd)
        {
            UnlockSequence.Add(() => { WhenMyAttackerReadyToAttack(attacker); });
            return;
        }
        SwitchState(CurrentState.WhenMyAttackerReadyToAttack(attacker, this));
    }

    /// <summary>
    /// When target is in Range of some Attacker, what should SM do?
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="target"></param>
    protected void TargetInRange(IAttacker attacker, ITarget target)
    {
        if (IsWaitingForAnimationEnd)
        {
            UnlockSequence.Add(() => { TargetInRange(attacker,target); });
            return;
        }
        SwitchState(CurrentState.TargetInRange(attacker, target, this));
    }

    /// <summary>
    /// Call to change Target and thus Aware of the target
    /// </summary>
    /// <param name="target"></param>
    private void CurrTargetStateChanged(ITarget target=null)
    {
		if (IsWaitingForAnimationEnd)
        {
            // The deferred call passes whatever currTarget is at queue time, so the target check
            // below still matches after replay.
            UnlockSequence.Add(() => { CurrTargetStateChanged(currTarget); });
            return;
        }
		// Ignores events from targets that are no longer current, and any event that arrives
		// before a weapon is chosen.
		if (target != currTarget || bestGun == null)
		{
			return;
		};
		if (!bestGun.CanPossiblyAttack(currTarget))
		{
			CurrentTarget = null;
			SwitchState(CurrentState.CurrTargetNoLongerAvailable(this));
			return;
		}
    }
    #endregion

    #region MonoBehaviour Functions

    public void Update()
    {
        // No need for AI calculations, unit will stop when Seeks for targets if needed
    }

    #endregion

    #region IUnitAI
    public bool Enabled => enabled;
    public bool IsWaitingForAnimationEnd
    {
        get
        {
            return _isWaitingForAnimationEnd;
        }
        set
        {
            if (!value && _isWaitingForAnimationEnd)
            {
                _isWaitingForAnimationEnd = false;
                // The count is read on every pass, so handlers queued during the replay also run
                // in this loop before the clear.
                for (int i = 0; i < UnlockSequence.Count; i++)
                {
                    UnlockSequence[i]();
                }
                UnlockSequence.Clear();
            }
            else if (value == true && _isWaitingForAnimationEnd == false)
            {
                _isWaitingForAnimationEnd = true;
                if (UnlockSequence != null)
                    UnlockSequence.Clear();
            }
        }
    }
    public float RangeOfView
    {
        get { return myViewRelay ? myViewRelay.Range : 0; }
        set
        {
            if (myViewRelay == null && value > 0)
            {
                GameObject vr = new GameObject("ViewRelay");
                vr.layer = 2;
                vr.transform.parent = transform;
                vr.transform.localPosition = Vector3.zero;
                vr.transform.localScale = Vector3.one;
                vr.transform.localRotation = Quaternion.Euler(Vector3.zero);
                vr.SetActive(false);
                myViewRelay = vr.AddComponent<ViewRelay>();
            }
            if (myViewRelay != null)
                myViewRelay.Range = value;
        }
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public virtual void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView)
    {
        this.myTarget = myTarget;
        this.myMovement = myMovement;
        // AutoAttacker weapons are excluded and never driven by this state machine.
        this.myAttackers = Array.FindAll(myAttackers, a => (!(a is AutoAttacker)));
        SortAttackersAccordingToPriority(this.myAttackers);
        this.mySpawner = mySpawner;
        RangeOfView = rangeOfView;

        // Set directly to bypass the setter, so no OnExit or event fires during setup.
        _currentState = turnedOFFState;
    }

    // Need to do this while spawning unit
    public void OnSpawnEnd()
    {
        if (myViewRelay != null)
            myViewRelay.gameObject.SetActive(true);
    }
    #endregion

    #region AIStates

    // Unit is on, has target and attacks it
    public class AttackingState : AIState
    {
        public override AIStatesEnum Update(FSMAI fSMAI)
        {
            return AIStatesEnum.None;
        }
        protected virtual AIStatesEnum rethinkTargetAndAttacker(FSMAI fSMAI)
        {
            // Find best Target
            if (fSMAI.CurrentTarget == null)
                return AIStatesEnum.PathMoveState; // No enemies found
            else
            {
                // Check if best target is in range
                if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
                {
                    // In range but not ready means stay; WhenMyAttackerReadyToAttack fires the
                    // shot later.
                    if (fSMAI.bestGun.ReadyToFire)
                        fSMAI.bestGun.Attack(fSMAI.CurrentTarget);
                    return AIStatesEnum.None;
                }
                else
                {
                    return AIStatesEnum.HomeTargetState;
                }
            }
        }

        public override AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
        {
            if (fromState == AIStatesEnum.TurnedOffState)
                fSMAI.FindBestTarget();
            return rethinkTargetAndAttacker(fSMAI);
        }

        public override AIStatesEnum CurrTargetNoLongerAvailable(FSMAI fSMAI)
        {
            fSMAI.FindBestTarget();
            return rethinkTargetAndAttacker(fSMAI);
        }

        public override AIStatesEnum OnTriggerEnter(Collider other, FSMAI fSMAI)
        {
            // Do nothing
            return AIStatesEnum.None;
        }
        public override AIStatesEnum SomeoneLeaveAttackRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
        {
            
            if (target == fSMAI.CurrentTarget)
            {

                fSMAI.FindBestTarget();
                return rethinkTargetAndAttacker(fSMAI);
            }


            return AIStatesEnum.None;
        }

        public override AIStatesEnum TargetInRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
        {
            fSMAI.FindBestTarget();
            return rethinkTargetAndAttacker(fSMAI);
        }

        public override AIStatesEnum WhenMyAttackerReadyToAttack(IAttacker attacker, FSMAI fSMAI)
        {

            // if best attacker is ready, attack
            if (attacker == fSMAI.bestGun)
            {
                // Only the chosen weapon fires; other weapons that become ready are ignored in
                // this state.
                attacker.Attack(fSMAI.CurrentTarget);
            }    
            // else do nothing
            return AIStatesEnum.None;
        }
    }

    /// <summary>
    /// Unit has target, but it's not in attack range, so it goes to target
    /// </summary>
    protected class HomingTargetState : AIState
    {
        /// <summary>
        /// Finds out if unit can attack target that is in range
        /// </summary>
        /// <param name="fSMAI"></param>
        /// <returns></returns>
        protected virtual AIStatesEnum CheckForNewTarget(FSMAI fSMAI)
        {
            if (fSMAI.CurrentTarget == null)
                return AIStatesEnum.PathMoveState;
            else
            {
                if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
                    return AIStatesEnum.AttackState;
                else
                    if (fSMAI.myMovement != null)
                    {
                        // Unit is moving to target still
                        fSMAI.myMovement.MoveToTarget(fSMAI.CurrentTarget);
                    }
                return AIStatesEnum.None;
            }
        }

        /// <summary>
        /// If unit is not in range, unit should move to target
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="fSMAI"></param>
        /// <returns></returns>
        public override AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
        {
            return CheckForNewTarget(fSMAI);
        }

        /// <summary>
        /// When moving to target, unit stops
        /// </summary>
        /// <param name="toState"></param>
        /// <param name="fSMAI"></param>
        public override void OnExit(AIStatesEnum toState, FSMAI fSMAI)
        {
            // Stops any movement toward the target when leaving this state, whatever the next
            // state is.
            if (fSMAI.myMovement != null)
            {
                fSMAI.myMovement.StopMovement();
            }
        }

        public override AIStatesEnum CurrTargetNoLongerAvailable(FSMAI fSMAI)
        {
            // AI lost enemy, resume movement or attack new target
            fSMAI.FindBestTarget();
            return CheckForNewTarget(fSMAI);
        }

        public override AIStatesEnum OnTriggerEnter(Collider other, FSMAI fSMAI)
        {
            // New target found? Attack if in range of some weapon
            fSMAI.FindBestTarget();
            return CheckForNewTarget(fSMAI);
        }

        public override AIStatesEnum OnTriggerExit(Collider other, FSMAI fSMAI)
        {
            return AIStatesEnum.None;
        }

        public override AIStatesEnum TargetInRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
        {
            // Attcker returned saying thath target entered his attack range so should atack
            if (attacker.CanPossiblyAttack(target))
            {
                fSMAI.CurrentTarget = target;
                fSMAI.bestGun = attacker;
                return AIStatesEnum.AttackState;
            }
            return AIStatesEnum.None;
        }
    }

    /// <summary>
    /// Unit Has No target and moves to default Path
    /// </summary>
    public class PathMovementState : AIState
    {
        /// <summary>
        /// Unit starts moving, but check if new target is nearby
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="fSMAI"></param>
        /// <returns></returns>
        public override AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
        {
            // Check if there any targets nearby First
            fSMAI.FindBestTarget();
            if (fSMAI.CurrentTarget != null)
            {

                if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
                {
                    return AIStatesEnum.AttackState;
                }
                else
                {
                    return AIStatesEnum.HomeTargetState;
                }
            }
            else
            {
                // Unit can keep moveing
                if (fSMAI.myMovement != null)
                {
                    fSMAI.myMovement.ContinuePath();
                }
                return AIStatesEnum.None;
            }
        }

        /// <summary>
        /// Unit stops moving
        /// </summary>
        /// <param name="toState"></param>
        /// <param name="fSMAI"></param>
        public override void OnExit(AIStatesEnum toState, FSMAI fSMAI)
        {
            if (fSMAI.myMovement != null)
            {
                fSMAI.myMovement.StopMovement();
            }
        }

        /// <summary>
        /// If target is entered trigger, stop moving and attack
        /// </summary>
        /// <param name="other"></param>
        /// <param name="fSMAI"></param>
        /// <returns></returns>
        public override AIStatesEnum OnTriggerEnter(Collider other, FSMAI fSMAI)
        {
            // Only colliders that are not triggers count, which ignores other units' view relays.
            if (!other.isTrigger)
            {

                // if new target is droped, it is checked if new target is nearby and continues moving otherwise
                fSMAI.FindBestTarget();
                if (fSMAI.CurrentTarget != null && fSMAI.bestGun != null)
                {
                    if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
                    {
                        return AIStatesEnum.AttackState;
                    }
                    else
                        return AIStatesEnum.HomeTargetState;
                }
            }
            return AIStatesEnum.None;

        }

        public override AIStatesEnum TargetInRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
        {

                // if new target is droped, it is checked if new target is nearby and continues moving otherwise
            fSMAI.FindBestTarget();
            if (fSMAI.CurrentTarget != null && fSMAI.bestGun != null)
            {
                if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
                {
                    return AIStatesEnum.AttackState;
                }
                else
                    return AIStatesEnum.HomeTargetState;
            }
                
            return AIStatesEnum.None;
        }
    }

    /// <summary>
    /// Unit is off, so just wait
    /// </summary>
    public class TurnedOFFState : AIState
    {
        /// <summary>
        /// When AI is turned off, stop moving and spawning and wait for someone to switch branches
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="fSMAI"></param>
        /// <returns></returns>
        public override AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
        {
            if (fSMAI.myMovement != null)
            {
                fSMAI.myMovement.StopMovement();
            }
            if (fSMAI.mySpawner != null)
            {
                // Spawning is paused while off and resumed in OnExit.
                fSMAI.mySpawner.IsSpawning = false;
            }
            return AIStatesEnum.None;
        }
        public override void OnExit(AIStatesEnum toState, FSMAI fSMAI)
        {
            if (fSMAI.mySpawner != null)
            {
                fSMAI.mySpawner.IsSpawning = true;
            }
        }
    }
    #endregion
}
