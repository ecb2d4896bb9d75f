/*
 * Base class for the states of an FSMAI-driven AI. Each virtual handler receives an event such as
 * a trigger contact, a target entering or leaving range, or a frame update, together with the
 * FSMAI, and returns the state to switch to. Unless a derived state overrides a handler, it
 * returns AIStatesEnum.None.
 */
using UnityEngine;

public abstract class AIState
{
    public virtual AIStatesEnum TargetInRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }
    public virtual AIStatesEnum WhenMyAttackerReadyToAttack(IAttacker attacker, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }
    public virtual AIStatesEnum SomeoneLeaveAttackRange(IAttacker attacker, ITarget target, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }
    public virtual AIStatesEnum OnTriggerEnter(Collider other, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }
    public virtual AIStatesEnum OnTriggerExit(Collider other, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }

    public virtual AIStatesEnum CurrTargetNoLongerAvailable(FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }

    public virtual AIStatesEnum OnEnter(AIStatesEnum fromState, FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }

    /// <summary>
    /// OnExit is the only handler that returns nothing, so it cannot name a follow-up state.
    /// </summary>
    public virtual void OnExit(AIStatesEnum toState, FSMAI fSMAI)
    {

    }

    public virtual AIStatesEnum Update(FSMAI fSMAI)
    {
        return AIStatesEnum.None;
    }
}
