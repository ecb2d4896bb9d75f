/*
 * Builds the stun that an on-kill blast puts on each target it reaches. CalculateEffects adds
 * further copies' durations and StunOnHit level bonuses into one duration. The returned delegate
 * adds a buff that scales move speed by a tiny factor and shows a stun visual. When the buff ends,
 * it removes the visual, restores speed and adds a Control-tagged buff.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AOEStunOnKill_1", menuName = "Mode/AOEOnKill/AOEStunOnKill", order = 3)]
public class AOEStunOnKill : AOEOnKillModule
{
    [Tooltip("Продолжительность стуна")]
    public float Duration;
    /// <summary>
    /// A multiplier rather than a percentage: speed 5 becomes 0.0005, and dividing by the same
    /// value on end gives 5 back.
    /// </summary>
    public const float SlowPercentage = 0.0001f;
    [Tooltip("Бонус к продолжительности от StunOnHit в процентах")]
    public float[] StunOnHitBonus;

    public override Action<TowerBase, ITarget, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool meFound = false;
        desc = new List<string>();
        string desc1 = string.Empty;
        int countnotobv = 0;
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
            if (theModule.GetType() == typeof(AOEStunOnKill))
            {
                actualDuration += (theModule.module as AOEStunOnKill).Duration * SelfStackPercent;
            }
            if (theModule.GetType() == typeof(StunOnHit))
            {
                // Indexed by StunOnHit level minus one, and added to duration since the stun has
                // no strength value.
                actualDuration += StunOnHitBonus[theModule.level - 1];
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
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), actualDuration * modifier, 1, BuffTag.None, false, false);
            if (mBuff != null)
            {
                mBuff.MyMovement.MoveSpeed *= SlowPercentage;
                // Requires EffectsVisualManager.Link to be set, both here and when OnEnd runs.
                EffectsVisualManager.Link.AddStunVisual(t);
                mBuff.OnEnd += () =>
                {
                    EffectsVisualManager.Link.RemoveStunVisual(t);
                    mBuff.MyMovement.MoveSpeed /= SlowPercentage;
                    // Added only once the stun ends, with the same scaled duration argument.
                    Buff newBuff = Buff.AddBuff(t, tB, null, actualDuration * modifier, 0, BuffTag.Control, true, false);
                };
            }
        };
    }
}
