/*
 * Builds a kill callback that extends the tower's attack range for each kill. Each kill adds one
 * stack of a fixed share of every attacker's BaseRange, counted on a single OnKillStackBuff per
 * module type. The first kill creates the buff and registers a level-up handler that reapplies the
 * full stacked bonus. It also registers an end handler that removes that bonus, and both depend on
 * buff.Value matching the per-kill increments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RangeStackOnKill_1", menuName = "Mode/OnKill/RangeStackOnKill", order = 4)]
public class RangeStackOnKill : OnKillModule {
    [Tooltip("Процент увеличения радиуса за 1 стак")]
    public float RangePercentIncrease;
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
            // Finds this module type's existing stack buff on the tower, so all kills share one
            // counter.
            OnKillStackBuff buff = Array.Find(tB.GetComponents<OnKillStackBuff>(), _ => _.BuffType == GetType());
            if (buff == null)
            {
                // The infinite duration keeps the stacks, and the handlers are subscribed once,
                // when the buff is created.
                buff = OnKillStackBuff.AddBuff(tB, tB, GetType(), float.PositiveInfinity, 0, BuffTag.None, true, true);
                // On level-up, adds BaseRange × percent × stack count to each attacker's MaxRange.
                Action<TowerBase> del = _ =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].MaxRange += buff.MyBase.MyAttackers[i].BaseRange * RangePercentIncrease * buff.Value;
                };
                (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                // Removes the same total range and detaches the level-up handler.
                buff.OnEnd += () =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].MaxRange -= buff.MyBase.MyAttackers[i].BaseRange * RangePercentIncrease * buff.Value;
                    (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                };
            }

            // Adds range only below the cap, where 0 means unlimited. With RangePercentIncrease
            // 0.05, BaseRange 10 and MaxStacks 2, two kills add 0.5 each. A third kill adds
            // nothing, and Value stays at 2.
            if (MaxStacks == 0 || buff.Value < MaxStacks)
                for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                    buff.MyBase.MyAttackers[i].MaxRange += buff.MyBase.MyAttackers[i].BaseRange * RangePercentIncrease;

            buff.Value = MaxStacks == 0 ? buff.Value + 1 : Mathf.Min(MaxStacks, buff.Value + 1);
            buff.Percentage = RangePercentIncrease;
        };
    }
}
