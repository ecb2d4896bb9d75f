/*
 * Builds an on-hit debuff that lowers target armor. CalculateEffects sums the reduction share from
 * extra copies and DamageUp or DamageHeatUp entries. The returned closure adds a buff, subtracts
 * the armor at once and shows the visual. In the buff's OnEnd handler it removes the visual and
 * adds the same amount back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "DesolatorOnHit_1", menuName = "Mode/OnHitBuff/DesolatorOnHit", order = 1)]
public class DesolatorOnHit : OnHitBuffModule
{
    [Tooltip("Увеличение урона в процентах")]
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

        // Despite its name this holds the armor-reduction share; it is multiplied by 100 when
        // applied.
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
                actualDPSPercentage += DamageUpBonus[mod.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(DamageUp), true));
            }
            if (mod.module is DesolatorOnHit)
            {
                // Further copies add their share scaled by SelfStackPercent. Example: 0.1 base
                // plus one copy of 0.1 at 0.5 gives 0.15, which is 15 armor.
                actualDPSPercentage += (mod.module as DesolatorOnHit).DamagePercentage * SelfStackPercent;
                modRelationships.Add(new MTrine<Type, Type, bool>(mod.GetType(), typeof(DesolatorOnHit), false));
            }

            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        return delegate (TowerBase tB, ITarget t, float modifier)
        {
            // The lifetime is the base-class Duration times modifier, with no extension from other
            // modules.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), Duration * modifier, 0);
            if (mBuff != null)
            {
                // Armor changes only when the buff was actually created, and both here and in
                // OnEnd the same captured value is used, so OnEnd adds back exactly what this buff
                // took.
                t.Armor -= 100 * actualDPSPercentage;
                EffectsVisualManager.Link.AddDesol(t);


                mBuff.OnEnd += delegate ()
                {
                    EffectsVisualManager.Link.RemoveDesol(t);
                    t.Armor += 100 * actualDPSPercentage;
                };
            }


        };
    }
}
