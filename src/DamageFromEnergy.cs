/*
 * Bonus module that raises the tower's first attacker damage for as long as the global energy pool
 * can pay for it. Each shot spends the price of that bonus. CalculateEffects first folds
 * DamageHeatUp, DamageUp and other DamageFromEnergy modules on the tower into one percentage. It
 * then returns a delegate that attaches update and attack handlers to the tower, and the handlers
 * share the isTake flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DamageFromEnergy_1", menuName = "Mode/BaseBonusModule/DamageFromEnergy", order = 1)]
public class DamageFromEnergy : BaseBonusModule
{
    [Tooltip("Увеличение урона в процентах")]
    public float DamageFromEnergyPercentage;
    [Tooltip("стоимость одного урона за энергию")]
    public float DamageCost;

    [Tooltip("бонус к DPS от DamageHeatUp")]
    public float[] DamageHeatUpBonus;

    [Tooltip("бонус к DPS от DamageUp")]
    public float[] DamageUpBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();
        bool isSelf = false;
        desc = new List<string>();
        string preString = string.Empty;
        int ModLevelsSum = 0;
        float actualDPSPercentage = DamageFromEnergyPercentage;
        float costDamage = DamageCost;

        Action<TowerBase, ITarget, float> actualOnKillEffects =
                             OnKillModule.SumEffects(modules);

        // The first entry matching this object's type is skipped once, so the module does not
        // count itself; later copies still stack.
        for (int i = 0; i < modules.Length; i++)
        {
            if (!isSelf && modules[i].GetType() == GetType())
            {
                isSelf = true;
                continue;
            }

            var module = modules[i];
            // A Mirror entry is replaced by the entry it reflects when GetMirrorValue gives an
            // index other than -1.
            if (modules[i].module is Mirror)
            {
                int v = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (v != -1)
                {
                    module = modules[v];
                }
            }
            if(module.module is DamageHeatUp)
            {
                // Bonus arrays are indexed by level - 1, so a level 1 module reads element 0.
                actualDPSPercentage += DamageHeatUpBonus[module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(module.GetType(), typeof(DamageHeatUp), true));
            }

            if (module.module is DamageUp)
            {
                actualDPSPercentage += DamageUpBonus[module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(module.GetType(), typeof(DamageUp), true));
            }

            if(module.module is DamageFromEnergy)
            {
                // Other copies add only SelfStackPercent of their value: with 0.2 each and
                // SelfStackPercent 0.5, two copies give 0.3.
                actualDPSPercentage += (module.module as DamageFromEnergy).DamageFromEnergyPercentage * SelfStackPercent;
                modRelationships.Add(new MTrine<Type, Type, bool>(module.GetType(), typeof(DamageFromEnergy), false));
            }

            LevelUp.MakeDescStringForMe(module, ref ModLevelsSum, ref preString);
        }



        return delegate (TowerBase tB)
        {
            // An endless buff acts as a marker for this module; when AddBuff returns null, nothing
            // is attached.
            Buff justForCheck = Buff.AddBuff(tB, tB, GetType(), float.PositiveInfinity, 0,
                                             BuffTag.None, true, true);
            if(justForCheck != null)
            {
                // Price and bonus are fixed from the damage at this moment: damage 100, percentage
                // 0.3 and DamageCost 0.1 give a bonus of 30 and a price of 3.
                float costs = tB.MyAttackers[0].Damage * actualDPSPercentage * costDamage;

                bool isTake = false;
                float damageBonus = tB.MyAttackers[0].Damage * actualDPSPercentage;

                // Shots always cost at least 1 energy, even when the bonus is tiny.
                if (costs < 1)
                {
                    costs = 1;
                }
                #region methods

                // Runs every tower update. isTake records whether the bonus is currently added, so
                // it is added once when energy becomes affordable and removed once when it no
                // longer is.
                Action<TowerBase> det = delegate (TowerBase _)
                {
                    if (EnergyGenerator.Link.CanBuy(costs) && ! isTake)
                    {
                        tB.MyAttackers[0].Damage += damageBonus;
                        isTake = true;
                    }
                    else if(!EnergyGenerator.Link.CanBuy(costs) && isTake)
                    {
                        tB.MyAttackers[0].Damage -= damageBonus;
                        isTake = false;
                    }
                };

                // On a shot with the bonus active, the energy is paid, the cost is reported as a
                // negative whole number (2.7 is sent as -2), and the bonus is removed. det then
                // adds it back at once if energy is still enough for another shot.
                Action<TowerBase, ITarget> attack = delegate (TowerBase _, ITarget __)
                {
                    if (EnergyGenerator.Link.CanBuy(costs) && isTake)
                    {
                        EnergyGenerator.Link.SpendEnergy(costs);
                        tB.AddEnergy?.Invoke(-1 * (int)costs);
                        tB.MyAttackers[0].Damage -= damageBonus;
                        isTake = false;
                        det(tB);
                    }
                };

                #endregion methods

                // Applies the bonus straight away if it can be paid, so the first shot does not
                // wait for an update.
                if (EnergyGenerator.Link.CanBuy(costs))
                {
                    tB.MyAttackers[0].Damage += damageBonus;
                    isTake = true;
                }

                tB.OnUpdateTower += det;

                tB.OnAttackTower += attack;
                // Unsubscribes both handlers when the marker buff ends, so they stop reacting to
                // updates and shots.
                justForCheck.OnEnd += delegate ()
                {
                    tB.OnUpdateTower -= det;
                    tB.OnAttackTower -= attack;
                    isTake = false;
                };
            }
        };
    }
}
