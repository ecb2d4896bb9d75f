/*
 * Builds a kill callback that broadcasts extra-soul messages. The per-kill amount starts at
 * LivesPerKill, and other LivesUpOnKill entries add SelfStackPercent of their own amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LivesUpOnKill_1", menuName = "Mode/OnKill/LivesUpOnKill", order = 2)]
public class LivesUpOnKill : OnKillModule
{
    [Tooltip("количество жизней за каждое убийство")]
    public float LivesPerKill;
    internal override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool fl = false;
        desc = new List<string>();
        string preString = string.Empty; int ModLevelsSum = 0;

        float actualLivesPerKill = LivesPerKill;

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
                // Only LivesUpOnKill entries change the amount; other entries only feed the
                // LevelUp counter.
                if (mode.GetType() == typeof(LivesUpOnKill))
                {
                    actualLivesPerKill += (mode.module as LivesUpOnKill).LivesPerKill * SelfStackPercent;
                }

                LevelUp.MakeDescStringForMe(mode, ref ModLevelsSum, ref preString);
            }
        }

        return (tB, t, modifier) =>
        {
            // A kill on a unit whose EnergyCollect is 0 grants nothing. Targets with no collider
            // or no UnitBase still grant.
            if (t != null && t.targetCollider != null)
            {
                UnitBase unit = t.targetCollider.transform.GetComponent<UnitBase>();
                if (unit != null && unit.EnergyCollect == 0)
                    return;
            }
            // Splits the amount into a whole part, sent as that many messages, and a fraction,
            // used as the chance of one more. With 2.3, two messages are sent and a third with 30%
            // probability.
            int lifeIncr = Mathf.FloorToInt(actualLivesPerKill);
            for (int i = 0; i < lifeIncr; i++)
                Messenger.Broadcast("add_extra_soul", MessengerMode.DONT_REQUIRE_LISTENER);
            if (UnityEngine.Random.value < (actualLivesPerKill - lifeIncr)) Messenger.Broadcast("add_extra_soul", MessengerMode.DONT_REQUIRE_LISTENER);
        };
    }
}
