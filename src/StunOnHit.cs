/*
 * Builds an on-hit callback that stuns the target by scaling its movement speed to nearly zero for
 * a duration and shows a stun visual meanwhile. When the stun ends, the visual is removed, the
 * speed is restored, and a further buff is added. The duration starts at Duration, gains a
 * per-level AOEStunOnKill bonus and adds SelfStackPercent of other StunOnHit durations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StunOnHit_1", menuName = "Mode/OnHitBuff/StunOnHit", order = 3)]
public class StunOnHit : OnHitBuffModule
{
    /// <summary>
    /// Uses a tiny factor rather than zero so the end handler can restore the speed by dividing.
    /// </summary>
    public const float SlowPercentage = 0.0001f;
    [Tooltip("Бонус к продолжительности от AOEStunOnKill в процентах")]
    public float[] AOEStunOnKillBonus;
    public override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool fl = false;
        desc = new List<string>();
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
                if (mode.GetType() == typeof(AOEStunOnKill))
                {
                    // Indexed by the AOEStunOnKill entry's level minus one. For example, Duration
                    // 1 plus a bonus of 0.25 gives 1.25 before any other StunOnHit entries are
                    // added.
                    actualDuration += AOEStunOnKillBonus[mode.level - 1];
                    modRelationships.Add(new MTrine<Type, Type, bool>(mode.GetType(), typeof(AOEStunOnKill), true));
                }
                if (mode.GetType() == typeof(StunOnHit))
                {
                    actualDuration += (mode.module as StunOnHit).Duration * SelfStackPercent;
                }

                LevelUp.MakeDescStringForMe(mode, ref ModLevelsSum, ref preString);
            }
        }

        return (TowerBase tB, ITarget t, float modifier) =>
        {
            // A Control-tagged, non-cancelable buff whose duration scales with modifier. When it
            // returns null, no stun is applied.
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), actualDuration * modifier, 0, BuffTag.Control, cancelable: false, consumable: false);
            if (mBuff != null)
            {
                mBuff.MyMovement.MoveSpeed *= SlowPercentage;
                EffectsVisualManager.Link.AddStunVisual(t);
                mBuff.OnEnd += () =>
                {
                    EffectsVisualManager.Link.RemoveStunVisual(t);
                    mBuff.MyMovement.MoveSpeed /= SlowPercentage;
                    // After the stun ends, adds a second Control-tagged, cancelable buff with a
                    // null type for the same duration.
                    Buff cd = Buff.AddBuff(t, tB, null, actualDuration * modifier, 0, BuffTag.Control, cancelable: true, consumable: false);
                };
            }
        };
    }
}
