/*
 * Builds the slow that an on-kill blast puts on each target it reaches. CalculateEffects folds
 * further copies into the duration and SlowOnHit levels into the slow fraction. The returned
 * delegate adds a buff, cuts move speed by that fraction, and divides it back out when the buff
 * ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AOESlowOnKill_1", menuName = "Mode/AOEOnKill/AOESlowOnKill", order = 2)]
public class AOESlowOnKill : AOEOnKillModule
{
    [Tooltip("Продолжительность замедления")]
    public float Duration;
    [Tooltip("Процент замедления")]
    public float SlowPercentage;
    [Tooltip("Бонус к замедлению от SlowOnHit в процентах")]
    public float[] SlowOnHitBonus;

    public override Action<TowerBase, ITarget, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool meFound = false;
        desc = new List<string>();
        string desc1 = string.Empty;
        int countnotobv = 0;
        float actualSlow = SlowPercentage;
        float actualDuration = Duration;
        float actualAOE = AOE;
        for (int i = 0; i < modules.Length; i++)
        {
            if (!meFound && modules[i].GetType() == GetType())
            {
                meFound = true;
                continue;
            }
            ModulePrototypeInterLayer theModule = modules[i];
            if (modules[i].module is Mirror)
            {
                int indexMirorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (indexMirorValue != -1)
                {
                    theModule = modules[indexMirorValue];
                }
            }
            if (theModule.GetType() == typeof(AOESlowOnKill))
            {
                // Extra copies lengthen the slow by their Duration times SelfStackPercent rather
                // than deepening it.
                actualDuration += (theModule.module as AOESlowOnKill).Duration * SelfStackPercent;
            }
            if (theModule.GetType() == typeof(SlowOnHit))
            {
                // Indexed by SlowOnHit level minus one and added straight to the fraction, for
                // example 0.3 + 0.1 = 0.4.
                actualSlow += SlowOnHitBonus[theModule.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(SlowOnHit), true));
            }
            if (theModule.module is AOEUp)
            {
                actualAOE += AOEOnKillModule.AOEUpBonus[theModule.level - 1];
            }
            LevelUp.MakeDescStringForMe(theModule, ref countnotobv, ref desc1);
        }
        return (tB, killedTarget, t, modifier) =>
        {
            // Duration is scaled by the blast modifier, and a null buff means no slow is applied.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), actualDuration * modifier, 1, BuffTag.None, false, false);
            if (mBuff != null)
            {
                // Example: with actualSlow 0.4, speed 10 becomes 6 and the division on end
                // restores 10. The fraction must stay below 1, since 1 - actualSlow is a divisor.
                mBuff.MyMovement.MoveSpeed *= (1 - actualSlow);
                mBuff.OnEnd += () => mBuff.MyMovement.MoveSpeed /= (1 - actualSlow);
            }
        };
    }
}
