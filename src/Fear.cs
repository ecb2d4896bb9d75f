/*
 * Builds a control debuff that turns a unit around. The returned closure adds a Fear buff whose
 * length grows with extra Fear copies and sends the unit the opposite way along its route. When
 * the buff ends, a living unit resumes its path, and a follow-up buff of the same type is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Fear_1", menuName = "Mode/OnHitBuff/Fear", order = 4)]
public class Fear : OnHitBuffModule
{
    public override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool firstShow = false;
        desc = new List<string>();
        string mergeString = string.Empty;
        int weight = 0;

        float actualDuration = Duration;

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

            if (mod.module is Fear)
            {
                // Each further Fear copy adds its Duration scaled by SelfStackPercent.
                actualDuration += (mod.module as Fear).Duration * SelfStackPercent;
            }


            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        return delegate (TowerBase tB, ITarget t, float modifier)
        {
            Buff mBuff = Buff.AddBuff(t, tB, GetType(), actualDuration * modifier, 0, BuffTag.Control);
            if (mBuff != null)
            {

                // The direction depends on MoveToExit: true sends the unit to the core, false
                // sends it to the spawner.
                if (mBuff.MyMovement.MoveToExit)
                {
                    mBuff.MyMovement.GoToCore();
                }
                else
                {
                    mBuff.MyMovement.GoToSpawner();
                }
                EffectsVisualManager.Link.AddFearVisual(t);
                mBuff.OnEnd += delegate ()
                {
                    // Only a living unit resumes its path; the visual is removed either way.
                    if (mBuff.MyBase.HP > 0)
                    {
                        mBuff.MyMovement.ContinuePath();
                    }
                    EffectsVisualManager.Link.RemoveFearVisual(t);
                    // The follow-up lasts twice as long as the fear: with Duration 2 and modifier
                    // 1 that is 2 s of fear, then 4 s more, added with the extra true argument.
                    Buff mBuff2 = Buff.AddBuff(t, tB, GetType(), 2 * actualDuration * modifier, 0, BuffTag.Control, true);
                };
            }


        };
    }
}
