/*
 * Builds an on-hit callback that slows the target by a fraction of its movement speed for a
 * duration. The fraction starts at SlowPercentage and gains a per-level bonus from an
 * AOESlowOnKill entry. Other SlowOnHit entries add SelfStackPercent of their duration. The slow is
 * applied by multiplication and undone by division when the buff ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SlowOnHit_1", menuName = "Mode/OnHitBuff/SlowOnHit", order = 2)]
public class SlowOnHit : OnHitBuffModule
{
    [Tooltip("Процент замедления")]
    public float SlowPercentage;
    /// <summary>
    /// Indexed by the AOESlowOnKill entry's level minus one, and added directly to the slow
    /// fraction.
    /// </summary>
    [Tooltip("Бонус к замедлению от AOESlowOnKill в процентах")]
    public float[] AOESlowOnKillBonus;

    public override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool fl = false;
        desc = new List<string>();
        float actualSlow = SlowPercentage;
        float actualDuration = Duration;
        string preString = string.Empty; int ModLevelsSum = 0;
        for (int m = 0; m < modules.Length; m++)
        {
            if (!fl && modules[m].GetType() == GetType())
            {
                fl = true;
            }
            else
            {
                ModulePrototypeInterLayer mode = modules[m];
                if (modules[m].module is Mirror)
                {
                    var mirrOffset = (modules[m].module as Mirror).GetMirrorValue(modules, m);
                    if (mirrOffset != -1)
                        mode = modules[mirrOffset];
                }
                if (mode.GetType() == typeof(AOESlowOnKill))
                {
                    actualSlow += AOESlowOnKillBonus[mode.level - 1];
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(AOESlowOnKill), true));
                }
                if (mode.GetType() == typeof(SlowOnHit))
                {
                    // Other SlowOnHit entries extend the duration and leave the slow fraction
                    // unchanged.
                    actualDuration += (mode.module as SlowOnHit).Duration * SelfStackPercent;
                }

                LevelUp.MakeDescStringForMe(mode, ref ModLevelsSum, ref preString);
            }
        }

        return (TowerBase tB, ITarget t, float modifier) =>
        {
            // The duration scales with modifier. When AddBuff returns null, no slow is applied and
            // no end handler is attached.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), actualDuration * modifier, 1, BuffTag.None, cancelable: false, consumable: false);
            if (mBuff != null)
            {
                // Multiplies and later divides by the same factor, so a 0.3 slow takes speed 5 to
                // 3.5 and back to 5. Other multipliers applied in between are kept.
                mBuff.MyMovement.MoveSpeed *= (1f - actualSlow);
                mBuff.OnEnd += () =>
                {
                    mBuff.MyMovement.MoveSpeed /= (1f - actualSlow);
                };
            }
        };
    }
}
