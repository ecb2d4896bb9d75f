/*
 * Attacker whose hits deal a fixed share of the target's maximum HP instead of the passed damage,
 * e.g. 200 MaxHP * 0.05 = 10, skipping dead, allied or unattackable targets.
 */
using UnityEngine;
/// <summary>
/// Атакующий для юнита террарианцев.
/// </summary>
public class TerranTurretAttacker : ModuleAttacker
{
    public float flamePercentage = 0.05f;

    protected override void RawAttack(float damage, ITarget target, float percentage)
    {
        if (target.HP <= 0)
        {
            return;
        }
        if (target.Side != Side && target.EnabledToAttack)
        {
            (target as UnitTarget).TakeDamage(target.MaxHP * flamePercentage, DamageType.FIX_DAMAGE, ElementType.None, this);
        }
    }
}
