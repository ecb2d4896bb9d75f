/*
 * Builds a kill callback that raises attack speed by one stack per kill, each stack worth a fixed
 * share of every attacker's BaseAttackSpeed. Stacks live on one OnKillStackBuff per module type on
 * the tower. The first kill creates the buff and adds level-up and end handlers, which apply or
 * remove the whole stacked bonus from buff.Value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpeedStackOnKill_1", menuName = "Mode/OnKill/SpeedStackOnKill", order = 5)]
public class SpeedStackOnKill : OnKillModule {
    /// <summary>
    /// Used as a fraction: 0.1 with a BaseAttackSpeed of 2 adds 0.2 attack speed per stack.
    /// </summary>
    [Tooltip("Процент увеличения скорости атаки за 1 стак")]
    public float SpeedPercentIncrease;
    [Tooltip("Максимальное кол-во стаков (0 - неограничено)")]
    public int MaxStacks;

    internal override Action<TowerBase, ITarget, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool fl = false;
        desc = new List<string>();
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

            }
        }

        return (tB, t, modifier) =>
        {
            // Reuses the tower's existing stack buff of this type, so repeated kills grow one
            // shared counter.
            OnKillStackBuff buff = Array.Find(tB.GetComponents<OnKillStackBuff>(), _ => _.BuffType == GetType());
            if (buff == null)
            {
                // The infinite duration keeps stacks indefinitely, and the handlers below are
                // attached only when the buff is first made.
                buff = OnKillStackBuff.AddBuff(tB, tB, GetType(), float.PositiveInfinity, 0, BuffTag.None, true, true);
                // On level-up, adds BaseAttackSpeed × percent × stack count to every attacker.
                Action<TowerBase> del = _ =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].AttackSpeed += buff.MyBase.MyAttackers[i].BaseAttackSpeed * SpeedPercentIncrease * buff.Value;
                };

                (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                // Subtracts the full stacked bonus and unsubscribes the level-up handler.
                buff.OnEnd += () =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].AttackSpeed -= buff.MyBase.MyAttackers[i].BaseAttackSpeed * SpeedPercentIncrease * buff.Value;
                    (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                };
            }
            // Adds one stack's speed only while under the cap, where 0 means unlimited. At the cap
            // nothing is added, and Value stays at MaxStacks.
            if (MaxStacks == 0 || buff.Value < MaxStacks)
                for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                    buff.MyBase.MyAttackers[i].AttackSpeed += buff.MyBase.MyAttackers[i].BaseAttackSpeed * SpeedPercentIncrease;
            buff.Value = MaxStacks == 0 ? buff.Value + 1 : Mathf.Min(MaxStacks, buff.Value + 1);
            buff.Percentage = SpeedPercentIncrease;
        };
    }
}
