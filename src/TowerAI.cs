/*
 * Tower AI that picks its target from the first attacker's targets in range and, in its attack
 * state, re-picks that target each time an attacker is ready before firing.
 */
using System;

/// <summary>
/// ИИ для башен - сортирует цели в радиусе (сначала с душой, затем идущие к выходу, затем ближайшие)
/// и атакует лучшую из них.
/// </summary>
public class TowerAI : FSMAI
{
    public override void FindBestTarget()
    {
        if (myAttackers.Length > 0)
        {
            ITarget[] tgts = myAttackers[0].TargetsInRange();

            if (tgts != null)
            {

                // Order: targets with a soul first, then those moving to the exit, then by
                // ascending RemainingDistance; the reversed CompareTo puts true before false.
                Array.Sort(tgts, (t1, t2) =>
                {
                    UnitTarget utg1 = t1 as UnitTarget;
                    UnitTarget utg2 = t2 as UnitTarget;

                    if (utg1.HasSoul != utg2.HasSoul)
                    {
                        return utg2.HasSoul.CompareTo(utg1.HasSoul);
                    }
                    if (utg1.IsMovingToExit != utg2.IsMovingToExit)
                    {
                        return utg2.IsMovingToExit.CompareTo(utg1.IsMovingToExit);
                    }

                    return utg1.RemainingDistance.CompareTo(utg2.RemainingDistance);
                }
                );

                // The first attacker is always the chosen gun; with no attackers or a null target
                // list, CurrentTarget keeps its previous value.
                CurrentTarget = tgts[0];
                bestGun = myAttackers[0];
                return;
            }
        }
    }

    /// <summary>
    /// Static, so all TowerAI instances share this one state object.
    /// </summary>
    private static AttackingState attackingState = new TowerAttackState();

    public class TowerAttackState : AttackingState
    {
        public override AIStatesEnum WhenMyAttackerReadyToAttack(IAttacker attacker, FSMAI fSMAI)
        {
            fSMAI.FindBestTarget();
            attacker.Attack(fSMAI.CurrentTarget);
            return AIStatesEnum.None;
        }
    }

    public override void SwitchState(AIStatesEnum aiState)
    {
        switch (aiState)
        {
            case AIStatesEnum.AttackState:
                {
                    // Records the state being left before switching into the shared attack state.
                    lastActivState = GetAiState(CurrentState);
                    CurrentState = attackingState;
                    OnAiStateChanged();
                }
                break;

            default:
                base.SwitchState(aiState);
                break;
        }
    }
}
