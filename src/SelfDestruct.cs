/*
 * Bonus module that on some attacks switches the tower off for a time based on its attack delay.
 * Each trigger can also give energy and extra souls when EnergyOnKill or LivesUpOnKill modules are
 * present. CalculateEffects sums the tower's other modules into those values, and the returned
 * delegate rolls the chance on each attack and applies a Control buff that keeps the tower's AI
 * off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SelfDestruct_1", menuName = "Mode/BaseBonus/SelfDestruct", order = 5)]
public class SelfDestruct : BaseBonusModule
{
    [Tooltip("Время на которое отключается вышка как процент от времени перезарядки")]
    public float DisableDurationK;
    [Tooltip("Шанс, что вышка откючится при атаке")]
    public float DisableChance;
    [Tooltip("Рекомендуемый шанс для нулевой эффективности мода")]
    [ReadOnly]
    public float RecomendedChance;

    [Tooltip("Модификатор бонусного эффета от EnergyOnKill")]
    public float[] EnergyOnKillBonus;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();

        bool isSelf = false;
        desc = new List<string>();
        string preString = string.Empty;
        int ModLevelsSum = 0;
        // TowerDamageBonus comes from BaseBonusModule and is added up over all SelfDestruct
        // copies.
        float actualTowerBonus = TowerDamageBonus;
        float actualDisableDurationK = DisableDurationK;
        float ActualEnergyOnKillBonus = 0;
        int LivesUpOnKillCount = 0;

        for (int i = 0; i < modules.Length; i++)
        {
            if (!isSelf && modules[i].GetType() == GetType())
            {
                isSelf = true;
                continue;
            }

            var module = modules[i];
            if (modules[i].module is Mirror)
            {
                int v = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (v != -1)
                {
                    module = modules[v];
                }
            }

            if (module.module is SelfDestruct)
            {
                actualTowerBonus += (module.module as SelfDestruct).TowerDamageBonus;

                // After adding coeff, actualDisableDurationK equals (actualTowerBonus -
                // TowerDamageBonus + DisableChance*DisableDurationK*(1 + actualTowerBonus)) /
                // (DisableChance*(1 + TowerDamageBonus)). With bonus 0.2, chance 0.5 and K 1, a
                // second copy makes actualTowerBonus 0.4 and K = (0.2 + 0.7) / 0.6 = 1.5.
                float coeff = (actualTowerBonus - TowerDamageBonus + DisableChance * DisableDurationK *
                               (1 + actualTowerBonus)) / (DisableChance * (1 + TowerDamageBonus)) - actualDisableDurationK;

                actualDisableDurationK += coeff;
            }
            if (module.module is EnergyOnKill)
            {
                // EnergyOnKillBonus is indexed by that module's level - 1 and added up over all
                // such modules.
                ActualEnergyOnKillBonus += EnergyOnKillBonus[module.level - 1];
            }
            if(module.module is LivesUpOnKill)
            {
                // Each LivesUpOnKill module adds one soul broadcast per trigger.
                LivesUpOnKillCount++;
            }

            LevelUp.MakeDescStringForMe(module, ref ModLevelsSum, ref preString);
        }

        return
        delegate (TowerBase tB)
        {
            tB.OnAttackTower += delegate (TowerBase myTB, ITarget myT)
            {
                // Random.value is in [0,1], so the effect triggers with probability about
                // DisableChance.
                if (UnityEngine.Random.value > DisableChance) { return; }
                {

                    if (ActualEnergyOnKillBonus > 0)
                    {
                        // The energy given is a share of the tower's sell cost.
                        myTB.Energy += myTB.GetSellCost * ActualEnergyOnKillBonus;
                    }
                    for (int i = 0; i < LivesUpOnKillCount; i++)
                    {
                        Messenger.Broadcast("add_extra_soul", MessengerMode.DONT_REQUIRE_LISTENER);
                    }
                    // Downtime is actualDisableDurationK times the first attacker's AttackDelay: K
                    // 1.5 with a delay of 2 gives 3 seconds, with at most one stack.
                    Buff mBuff = Buff.AddBuff(tB, tB, GetType(), actualDisableDurationK * myTB.MyAttackers[0].AttackDelay, 1,
                                              BuffTag.Control, true, false);
                    if (mBuff != null)
                    {
                        EffectsVisualManager.Link.ShowShortDisable(tB.GlobalPosition + tB.transform.up * 100f,
                                                                   tB.GlobalPosition);
                        tB.MyAI.SetTurnedOn(false);
                        // Turns the AI off again on every fixed update while the buff lasts, so
                        // the tower stays off for the whole period.
                        mBuff.OnFixedTimeUpdate += delegate ()
                        {
                            tB.MyAI.SetTurnedOn(false);
                        };

                        // A level up destroys the buff object.
                        Action<TowerBase> del = delegate (TowerBase _)
                        {
                            UnityEngine.Object.Destroy(mBuff);
                        };
                        tB.OnLevelUpEvent += del;
                        mBuff.OnEnd += delegate ()
                        {
                            // The AI is turned back on only when the buff ends.
                            tB.MyAI.SetTurnedOn(true);
                        };
                    }
                }
            };
        };
    }
    /// <summary>
    /// Coroutine that switches the AI off for t seconds and then on again; it has to be run with
    /// StartCoroutine to take effect.
    /// </summary>
    private IEnumerator DisableForTime(TowerBase tB, float t)
    {
        tB.MyAI.SetTurnedOn(false);
        yield return new WaitForSeconds(t);
        tB.MyAI.SetTurnedOn(true);
    }

    private void OnValidate()
    {
        if (DisableDurationK != 0)
        {
            // RecomendedChance = TowerDamageBonus / DisableDurationK, for example 0.2 / 1 = 0.2;
            // the zero check avoids dividing by zero.
            RecomendedChance= TowerDamageBonus / DisableDurationK;
        }
    }
}
