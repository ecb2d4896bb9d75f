/*
 * Runs each hit through callback hooks. Null or dead targets are skipped. The on-hit buff and
 * on-hit callbacks fire, then damage scaled by percentage is dealt, then the kill callbacks fire
 * if HP reached zero, and AddAttacks fires last.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class ModuleAttacker : Attacker
{
    // Action for attacks start (hit is from Attacker)
    public Action<ITarget, float, float, float> AddAttacks;
    public Action<ITarget, float, float> OnHit;
    public Action<ITarget, float> OnHitBuff;
    public Action<ITarget, float> OnKill;
    public Action<ITarget, float, float> AOEOnKill;

    public TowerBase MyTowerBase;
    public ElementType MyElementType;

    protected override void RawAttack(float damage, ITarget target, float percentage)
    {

        if (target == null || target.HP <= 0)
            return;

        if (OnHitBuff != null)
            OnHitBuff(target, percentage);

        if (OnHit != null)
            OnHit(target, damage, percentage);
            

        // Damage lands only on attackable targets of another side, scaled by percentage: 40 at 0.5
        // deals 20.
        if (target.Side != Side && target.EnabledToAttack)
            (target as UnitTarget).TakeDamage(damage * percentage, MyDamageType, MyElementType, this);


        // Check for kill to refresh attacks
        if (target.HP <= 0)
        {
            // Both kill callbacks also run for a target on this unit's own side whose HP is
            // already zero.
            if(OnKill != null)
                OnKill(target, percentage);
            if (AOEOnKill != null)
                AOEOnKill(target, 1, percentage);
        }
			

        if (AddAttacks != null)
        {
            // AddAttacks receives the already scaled damage together with this attacker's
            // AttackDelay.
            AddAttacks(target, damage*percentage, AttackDelay, percentage);
            
        }
    }

}
