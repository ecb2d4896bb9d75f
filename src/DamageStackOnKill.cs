/*
 * Builds a kill callback that raises the tower's damage for each kill. Each kill adds a fixed
 * share of every attacker's base damage as one stack, and the stacks are counted on a single
 * OnKillStackBuff per module type on the tower. The first kill creates that buff and hooks a
 * level-up handler and an end handler. Both handlers apply or remove the whole bonus from
 * buff.Value, so they must match the per-kill increment below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DamageStackOnKill_1", menuName = "Mode/OnKill/DamageStackOnKill", order = 3)]
public class DamageStackOnKill : OnKillModule {
    /// <summary>
    /// Used as a fraction of BaseDamage, so 0.1 on a base of 20 adds 2 damage to each attacker per
    /// stack.
    /// </summary>
    [Tooltip("Процент увеличения урона за 1 стак")]
    public float DamagePercentIncrease;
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
            // Reuses the tower's existing stack buff of this module type, so repeated kills add to
            // one shared counter.
            OnKillStackBuff buff = Array.Find(tB.GetComponents<OnKillStackBuff>(), _ => _.BuffType == GetType());
            if (buff == null)
            {
                // The infinite duration keeps the stacks for the tower's life, and the handlers
                // below are attached only once, when the buff is created.
                buff = OnKillStackBuff.AddBuff(tB, tB, GetType(), float.PositiveInfinity, 0, BuffTag.None, true, true);
                // On level-up, adds the full stacked bonus (base × percent × stack count) back to
                // every attacker.
                Action<TowerBase> del = _ =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].Damage += buff.MyBase.MyAttackers[i].BaseDamage * DamagePercentIncrease * buff.Value;
                };

                (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                // Subtracts the total bonus for the current stack count and unsubscribes the
                // level-up handler.
                buff.OnEnd += () =>
                {
                    for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                        buff.MyBase.MyAttackers[i].Damage -= buff.MyBase.MyAttackers[i].BaseDamage * DamagePercentIncrease * buff.Value;
                    (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                };
            }
            // Adds one stack's bonus only while below the cap, where 0 means no cap. With
            // MaxStacks 3, kills one to three each add BaseDamage × percent. The fourth kill adds
            // nothing, and Value stays at 3.
            if (MaxStacks == 0 || buff.Value < MaxStacks)
                for (int i = 0; i < buff.MyBase.MyAttackers.Length; i++)
                    buff.MyBase.MyAttackers[i].Damage += buff.MyBase.MyAttackers[i].BaseDamage * DamagePercentIncrease;
            buff.Value = MaxStacks == 0 ? buff.Value + 1 : Mathf.Min(MaxStacks, buff.Value + 1);
            buff.Percentage = DamagePercentIncrease;
            
        };
    }
}
