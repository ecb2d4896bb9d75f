/*
 * Grants the tower energy for damage dealt. CalculateEffects folds extra copies and EnergyOnKill
 * or Overkill entries into one multiplier. The returned closure converts a hit's damage into
 * energy using the target unit's EnergyCollect and maximum HP. PercentDamage and AOEBurn also call
 * this action with their own damage amounts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnergyOnHit_1", menuName = "Mode/OnHit/EnergyOnHit", order = 1)]
public class EnergyOnHit : OnHitModule
{
    [Tooltip("Энергии за ед урона")]
    public float EnergyIncrease;
    /// <summary>
    /// Read-only in the inspector; OnValidate fills it from AddOnCost.
    /// </summary>
    [ReadOnly]
    [Tooltip("референсное значение EnergyPerDmg")]
    public float EnergyPerDmgRef;

    const float v = 2.25f;
    const float Ec = 1000;
    const float n = 2;

    [Tooltip("Бонус к BaseEnergyPerDmg от EnergyOnKill в процентах")]
    public float[] EnergyOnKillBonus;


    internal override Action<TowerBase, ITarget, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        bool firstShow = false;
        desc = new List<string>();
        string mergeString = string.Empty;
        int weight = 0;
        modRelationships = new List<MTrine<Type, Type, bool>>();

        float actualEnergyIncrease = EnergyIncrease;

        string pressure = string.Empty;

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

            if (mod.module is EnergyOnKill)
            {
                actualEnergyIncrease += EnergyOnKillBonus[mod.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(EnergyOnKill), true));
            }

            if (mod.module is Overkill)
            {
                // Overkill entries also draw from EnergyOnKillBonus, indexed by their level minus
                // one.
                actualEnergyIncrease += EnergyOnKillBonus[mod.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(Overkill), true));
            }
            if (mod.module is EnergyOnHit)
            {
                // Extra copies add their EnergyIncrease scaled by SelfStackPercent and are
                // recorded with false.
                actualEnergyIncrease += (mod.module as EnergyOnHit).EnergyIncrease * SelfStackPercent;
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(EnergyOnHit), false));
            }

            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        return delegate (TowerBase tB, ITarget t, float dmg, float TargetBuffMultiplier)
        {
            //назначенеи EnergyCollect
            float EnergyCollect = ((t as UnitTarget).gameObject.GetComponent<UnitBase>()).EnergyCollect;
            // Damage is clamped to the range 0 to HP, so overkill damage or a negative amount
            // yields no extra energy.
            dmg = (t.HP >= dmg) ? dmg : t.HP;
            dmg = dmg < 0 ? 0 : dmg;
            // Example: HP 30 and dmg 50 clamp to 30; EnergyCollect 20, multiplier 1.5 and MaxHP
            // 100 give 20 × 1.5 / 100 = 0.3 per point, so 9 energy.
            EnergyCollect *= actualEnergyIncrease / t.MaxHP;

            //сама энергия от удара
            tB.Energy += dmg * EnergyCollect;



        };
    }

    private void OnValidate()
    {
        // Example: AddOnCost 0.4 gives 0.4 × 2.25 / 4000 = 0.000225.
        EnergyPerDmgRef = AddOnCost * v / 4000f;
    }
}
