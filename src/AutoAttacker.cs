/*
 * Fires on its own: each time it becomes ready, a coroutine waits fixed steps for an attackable
 * target and attacks one picked at random. Outside calls to Attack(ITarget) always return false.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

public class AutoAttacker : Attacker
{
    public override bool Attack(ITarget target)
    {
        return false;
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        ReadyToFireEvent += AttackNextTarget;
        AttackNextTarget(this);
    }

    void AttackNextTarget(IAttacker attacker)
    {
       StartCoroutine(AttackNextTargetCor());
    }

    private IEnumerator AttackNextTargetCor()
    {
        while (true)
        {
            if (TargetsInRangeThatCouldBeAttacked != null && TargetsInRangeThatCouldBeAttacked.Count != 0)
            {
                // The integer Random.Range excludes its upper bound, so the index is always valid.
                base.Attack(TargetsInRangeThatCouldBeAttacked[UnityEngine.Random.Range(0, TargetsInRangeThatCouldBeAttacked.Count)]);
                yield break;
            }
            yield return new WaitForFixedUpdate();
        }
      
    }
}
