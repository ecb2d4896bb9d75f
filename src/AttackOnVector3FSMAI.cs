/*
 * Adds an attacking state to the FSM AI. On entry and on target or range events, the state
 * re-picks a target and fires the AI's best gun when that target is in range; otherwise it hands
 * control to homing or path movement. The CurrentState setter runs OnExit, then OnEnter, and feeds
 * OnEnter's result straight back into SwitchState, so one switch can chain into another.
 */
using UnityEngine;

public class AttackOnVector3FSMAI : FSMAI
{
    public AttackOnVector3FSMAI()
    {
    }

    public AIState CurrentState
    {
        get { return _currentState; }
        // Null or the same state is ignored. OnExit is told where control is going, and OnEnter is
        // told where it came from.
        protected set
        {
            if (value != null && _currentState != value)
            {
                if (_currentState != null)
                {
                    _currentState.OnExit(GetAiState(value), this);
                }

                AIStatesEnum fromState = GetAiState(_currentState);
                _currentState = value;
                SwitchState(_currentState.OnEnter(fromState, this));
            }
        }
    }

    /// <summary>
    /// Only AttackState is handled here; every other value goes to the base FSMAI.
    /// </summary>
    public override void SwitchState(AIStatesEnum aiState)
    {
        switch (aiState)
        {
            case AIStatesEnum.AttackState:
                CurrentState = attackingState;
                break;
            default:
                base.SwitchState(aiState);
                break;
        }
    }

    public virtual AIStatesEnum GetAiState(AIState state)
    {
        return base.GetAiState(state);
    }

    /// <summary>
    /// One instance is shared by every AI of this class, so AttackingState keeps no per-AI data and
    /// reads it all through its fSMAI argument.
    /// </summary>
    static AttackingState attackingState = new AttackingState();

    public class AttackingState : AIState
    {

        public override AIStatesEnum Update(FSMAI fSMAI)
        {
            return AIStatesEnum.None;
        }

        /// <summary>
        /// No target returns PathMoveState. A target in the best gun's range returns None to stay,
        /// firing if the gun is ready. Otherwise it returns HomeTargetState.
        /// </summary>
        protected virtual AIStatesEnum rethinkTargetAndAttacker(FSMAI fSMAI)
        {
            if (fSMAI.CurrentTarget == null)
            {
                return AIStatesEnum.PathMoveState;
            }

            if (fSMAI.bestGun.IsInRange(fSMAI.CurrentTarget))
            {
                if (fSMAI.bestGun.ReadyToFire)
                {
                    ((IAttackerInfo) fSMAI.bestGun).Attack(fSMAI.transform.position, null);
                }

                return AIStatesEnum.None;
            }

            return AIStatesEnum.HomeTargetState;
        }

        public override AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
        {
            // A new target is searched for only when coming from TurnedOffState; other entries
            // keep the current target.
            if (fromState == AIStatesEnum.TurnedOffState)
            {
                fSMAI.FindBestTarget();
            }

            return rethinkTargetAndAttacker(fSMAI);
        }

        public override AIStatesEnum CurrTargetNoLongerAvailable(FSMAI fSMAI)
        {
            fSMAI.FindBestTarget();
            return rethinkTargetAndAttacker(fSMAI);
        }

        public override AIStatesEnum OnTriggerEnter(Collider other, FSMAI fSMAI)
        {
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

        /// <summary>
        /// Only the best gun's ready event triggers a shot.
        /// </summary>
        public override AIStatesEnum WhenMyAttackerReadyToAttack(IAttacker attacker, FSMAI fSMAI)
        {
            if (attacker == fSMAI.bestGun)
            {
                ((IAttackerInfo) attacker).Attack(fSMAI.transform.position, null);
            }

            return AIStatesEnum.None;
        }
    }
}
