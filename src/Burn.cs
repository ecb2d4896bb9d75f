/*
 * Builds a damage-over-time buff applied on hit. CalculateEffects sums the damage share from extra
 * Burn copies and DamageUp or DamageHeatUp entries. The returned closure adds the buff to the
 * target and deals fixed damage each fixed step as a share of the tower's DPS. It runs the on-kill
 * actions when the buff kills and shows the burn visual for the buff's lifetime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Burn_1", menuName = "Mode/OnHitBuff/Burn", order = 1)]
public class Burn : OnHitBuffModule
{
    [Tooltip("Урон в секунду как доля Урона вышки")]
    public float DamagePercentage;
    [Tooltip("бонус к DPS от DamageHeatUp")]
    public float[] DamageHeatUpBonus;
    [Tooltip("бонус к DPS от DamageUp")]
    public float[] DamageUpBonus;


    public override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool firstShow = false;
        desc = new List<string>();
        string mergeString = string.Empty;
        int weight = 0;

        float actualDPSPercentage = DamagePercentage;


        Action<TowerBase, ITarget, float> OnKillAction = OnKillModule.SumEffects(modules);

        for (int i = 0; i < modules.Length; i++)
        {
            if (!firstShow && modules[i].GetType() == GetType())
            {
                firstShow = true;
                continue;
            }
            var mod = modules[i];
            if (modules[i].module is Mirror)
            {
                int mirrorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (mirrorValue != -1)
                {
                    mod = modules[mirrorValue];
                }
            }

            if (mod.module is DamageHeatUp)
            {
                actualDPSPercentage += DamageHeatUpBonus[mod.module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(DamageHeatUp), true));
            }

            if (mod.module is DamageUp)
            {
                // mod.level reads the wrapped module's level, the same value as mod.module.level.
                actualDPSPercentage += DamageUpBonus[mod.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(DamageUp), true));
            }
            if (mod.module is Burn)
            {
                // Extra Burn copies add their own share scaled by this instance's SelfStackPercent
                // and are recorded with false.
                actualDPSPercentage += (mod.module as Burn).DamagePercentage * SelfStackPercent;
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(Burn), false));
            }

            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        return delegate (TowerBase tB, ITarget t, float modifier)
        {
            // The lifetime is the base-class Duration times modifier; a null result means no buff
            // was added, and the hit then does nothing here.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), Duration * modifier, 1);
            if (mBuff != null)
            {
                EffectsVisualManager.Link.AddBurn(t);
                mBuff.OnFixedTimeUpdate += delegate ()
                {
                    // Damage is skipped on steps where the target cannot be attacked, but the buff
                    // keeps running.
                    if (mBuff.MyBase.myTarget.EnabledToAttack)
                    {
                        // Per-step damage is share × step × tower DPS; with DPS 100, share 0.1 and
                        // a 0.02 s step that is 0.2 per step, 10 per second, dealt as FIX_DAMAGE.
                        mBuff.MyBase.TakeDamage(actualDPSPercentage * Time.fixedDeltaTime * tB.DPS, DamageType.FIX_DAMAGE);
                    }
                };

                if (OnKillAction != null)
                {
                    // This handler is attached only when some on-kill module exists.
                    mBuff.OnBuffKill += delegate ()
                    {
                        OnKillAction(tB, t, modifier);
                    };
                }


                mBuff.OnEnd += delegate ()
                {
                    // This pairs with the AddBurn call above, so the visual lasts exactly as long
                    // as this buff.
                    EffectsVisualManager.Link.RemoveBurn(t);
                };
            }


        };
    }
}
