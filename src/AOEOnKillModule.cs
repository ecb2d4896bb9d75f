/*
 * Base for on-kill area effects, plus the combiner that turns a tower's module list into one blast
 * action. SumEffects joins the per-target delegate of each distinct on-kill module. It wraps
 * on-hit effects so they take the same four arguments, and it derives the blast radius. The
 * returned action finds live targets around the killed one and runs the combined delegate on each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AOEOnKillModule : ModulePrototype
{
    [Tooltip("Область действия модуля")]
    public float AOE;

    /// <summary>
    /// Multipliers applied to the blast modifier before it reaches each wrapped on-hit effect; at 1
    /// they pass it through unchanged.
    /// </summary>
    [SerializeField]
    public const float PercentDamageModifier = 1f;
    [SerializeField]
    public const float InfestModifier = 1f;
    [SerializeField]
    public const float FearModifier = 1f;
    [SerializeField]
    public const float SlowOnHitModifier = 1f;
    [SerializeField]
    public const float StunOnModifier = 1f;
    [SerializeField]
    public const float KnockBackOnHitModifier = 1f;

    /// <summary>
    /// Indexed by AOEUp level minus one: level 1 adds 1.6, level 3 adds 2 and level 9 adds 3.2,
    /// while higher levels throw.
    /// </summary>
    public static readonly float[] AOEUpBonus = new float[] { 1.6f, 1.8f, 2, 2.2f, 2.4f, 2.6f, 2.8f, 3, 3.2f };

    public abstract Action<TowerBase, ITarget, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships);

    public static Action<TowerBase, ITarget, float, float> SumEffects(ModulePrototypeInterLayer[] modules)
    {
        // Set only when an on-kill module exists; without one, the wrapped on-hit effects alone
        // give no blast and null is returned.
        bool allowedCalculate = false;
        float finalAOE = -1;
        Action<TowerBase, ITarget, ITarget, float> del = null;
        List<Type> usedModulesTypes = new List<Type>();
        foreach (ModulePrototypeInterLayer m in modules)
        {
            if (m.module is AOEOnKillModule)
            {
                allowedCalculate = true;
                // A repeated entry of a used type is skipped, so that type's CalculateEffects is
                // added once and reads the other copies itself.
                if (usedModulesTypes.Contains(m.GetType()))
                    continue;

                finalAOE = Mathf.Max(finalAOE, (m.module as AOEOnKillModule).AOE);
                del += (m.module as AOEOnKillModule).CalculateEffects(modules, out _, out _);
                usedModulesTypes.Add(m.GetType());
            }
            if (m.module is PercentDamage)
            {
                // These wrappers call CalculateEffects each time they run, so values are
                // recomputed per hit; the killed target is dropped and the hit target is passed
                // on.
                del += (myTB, myKilledT, myT, myModifier) => (m.module as PercentDamage).CalculateEffects(modules, out _, out List<MTrine<Type, Type, bool>> temp1)(myTB, myT, 0, myModifier * PercentDamageModifier);
            }
            if (m.module is Infest)
            {
                del += (myTB, myKilledT, myT, myModifier) => (m.module as Infest).CalculateEffects(modules, out _, out _)(myTB, myT, myModifier * InfestModifier);
            }
            if (m.module is Fear)
            {
                del += (myTB, myKilledT, myT, myModifier) => (m.module as Fear).CalculateEffects(modules, out _, out _)(myTB, myT, myModifier * FearModifier);
            }

        }
        // A second pass runs after usedModulesTypes is complete. Here AOEUp adds to the final
        // maximum radius: AOE values 3 and 5 with a level 2 AOEUp give 5 + 1.8 = 6.8.
        foreach (ModulePrototypeInterLayer m in modules)
        {
            if (m.module is SlowOnHit)
            {
                if (!usedModulesTypes.Contains(typeof(AOESlowOnKill)))
                    del += (myTB, myKilledT, myT, myModifier) => (m.module as SlowOnHit).CalculateEffects(modules, out _, out _)(myTB, myT, myModifier * SlowOnHitModifier);
            }
            if (m.module is StunOnHit)
            {
                if (!usedModulesTypes.Contains(typeof(AOEStunOnKill)))
                    del += (myTB, myKilledT, myT, myModifier) => (m.module as StunOnHit).CalculateEffects(modules, out _, out _)(myTB, myT, myModifier * StunOnModifier);
            }
            if (m.module is KnockBackOnHit)
            {
                if (!usedModulesTypes.Exists(t => typeof(AOEKnockBackOnKill).IsAssignableFrom(t)))
                    del += (myTB, myKilledT, myT, myModifier) => (m.module as KnockBackOnHit).CalculateEffects(modules, out _, out List<MTrine<Type, Type, bool>> temp1)(myTB, myT, 0, myModifier * KnockBackOnHitModifier);
            }
            if (m.module is AOEUp)
            {
                finalAOE += AOEUpBonus[m.module.level - 1];
            }
        }
        if (del == null || allowedCalculate == false)
            return null;
        return (tB, killedTarget, modifier1, modifier2) =>
        {
            if (EffectsVisualManager.Link != null)
                EffectsVisualManager.Link.ShowEffect(killedTarget.GlobalPosition, EffectType.AOEOnKill, tB.MyElement, tB.MyModes, finalAOE * modifier1);

            // Only colliders on layers in this mask are returned, and trigger colliders are
            // ignored.
            int mask = 512;
            Collider[] colliders = Physics.OverlapSphere(killedTarget.GlobalPosition, finalAOE * modifier1, mask, QueryTriggerInteraction.Ignore);

            for (int i = 0; i < colliders.Length; i++)
            {
                ITarget t = colliders[i].GetComponent<ITarget>();
                // Colliders without an ITarget are skipped, as are targets at zero HP or below,
                // which also leaves out a killed target whose HP is not positive.
                if (t != null && t.HP > 0)
                {
                    del(tB, killedTarget, t, modifier2);
                }
            }
        };
    }
}
