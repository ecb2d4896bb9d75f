/*
 * Builds the on-hit action for a burning pool. CalculateEffects walks the tower's module list
 * once, folding extra copies and related modules into local chance, radius and damage values, and
 * captures them in a closure together with sibling actions. On each hit the closure rolls the
 * chance. On success it asks EffectsVisualManager to spawn a pool whose enter callback puts a
 * short buff on the unit. That buff deals damage every fixed step and forwards to the
 * PercentDamage, EnergyOnHit, on-hit-buff, on-kill and AOE-on-kill actions, so those modules also
 * fire from inside the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AOEBurn_1", menuName = "Mode/OnHit/AOEBurn", order = 3)]
public class AOEBurn : OnHitModule
{
    [Tooltip("Шанс создания лужи")]
    public float CreationChance;
    [Tooltip("Время существования лужи в секундах")]
    public int Duration;
    [Tooltip("Процент урона вышки уоторый будет наносить лужа")]
    public float DamagePercentage;


    [Tooltip("Радиус лужи")]
    public float PoolAOE;

    [Tooltip("Увелечение радиуса лужи от AOEUp")]
    public float[] AOEUpBonus;
    [Tooltip("Увелечение урона лужи в процентах от изначального урона")]
    public float[] DamageHeatUpBonus;
    [Tooltip("Увелечение урона лужи в процентах от изначального урона")]
    public float[] DamageUpBonus;


    internal override Action<TowerBase, ITarget, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        bool firstShow = false;
        desc = new List<string>();
        string mergeString = string.Empty;
        int weight = 0;
        modRelationships = new List<MTrine<Type, Type, bool>>();
        // These working copies start from this asset's fields and are only raised by the loop
        // below; the returned closure reads these locals, not the fields.
        float actualCreationChance = CreationChance;
        float actualDuration = Duration;
        float actualDPSPercentage = DamagePercentage;
        float actualPoolAOE = PoolAOE;

        Action<TowerBase, ITarget, float, float> EnergyOnHitAction = null;
        Action<TowerBase, ITarget, float, float> PercentAction = null;
        // Sibling actions are summed from the whole module list before the loop and captured by
        // the closure; each may be null when no module of that kind is present, hence the
        // null-conditional calls later.
        Action<TowerBase, ITarget, float, float> AoeOnKillAction = AOEOnKillModule.SumEffects(modules);
        Action<TowerBase, ITarget, float> OnHitBuffAction = OnHitBuffModule.SumEffects(modules);
        Action<TowerBase, ITarget, float> OnKillAction = OnKillModule.SumEffects(modules);


        for (int i = 0; i < modules.Length; i++)
        {
            // Skips the first entry whose module type matches this one, treating it as this
            // instance, so only further copies stack. Example: two AOEBurn entries at 0.2 with
            // SelfStackPercent 0.5 give 0.2 + 0.2 × 0.5 = 0.3.
            if (!firstShow && modules[i].GetType() == GetType())
            {
                firstShow = true;
                continue;
            }
            var mod = modules[i];
            if (modules[i].module is Mirror)
            {
                // A Mirror entry stands in for the entry at the index GetMirrorValue returns; on
                // -1 the Mirror itself stays in place and matches none of the checks below.
                int mirrorValue = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (mirrorValue != -1)
                {
                    mod = modules[mirrorValue];
                }
            }

            if (mod.module is AOEBurn)
            {
                actualDPSPercentage += (mod.module as AOEBurn).DamagePercentage * SelfStackPercent;
            }

            if (mod.module is AOEUp)
            {
                actualPoolAOE += AOEUpBonus[mod.module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(AOEUp), true));
            }

            if (mod.module is DamageHeatUp)
            {
                actualDPSPercentage += DamageHeatUpBonus[mod.module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageHeatUp), true));
            }

            if (mod.module is DamageUp)
            {
                actualDPSPercentage += DamageUpBonus[mod.module.level - 1];
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(DamageUp), true));
            }

            // Only the first EnergyOnHit found is evaluated, over the full module list, so its own
            // stacking is already included; its description and relationship lists are discarded.
            if (mod.module is EnergyOnHit && EnergyOnHitAction == null)
            {
                List<string> desc2;
                List<MTrine<Type, Type, bool>> modRelationships2;
                EnergyOnHitAction = (mod.module as EnergyOnHit).CalculateEffects(modules, out desc2, out modRelationships2);
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(EnergyOnHit), true));
            }

            if (mod.module is PercentDamage && PercentAction == null)
            {
                List<string> desc2;
                List<MTrine<Type, Type, bool>> modRelationships2;
                PercentAction = (mod.module as PercentDamage).CalculateEffects(modules, out desc2, out modRelationships2);
                modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(PercentDamage), true));
            }


            LevelUp.MakeDescStringForMe(mod, ref weight, ref mergeString);
        }

        // The dmg argument is not read here; modifier scales only the pool's lifetime.
        return delegate (TowerBase tB, ITarget t, float dmg, float modifier)
        {
            //шанс
            var rndVal = UnityEngine.Random.value;
            // Random.value lies between 0 and 1, so a chance of 0.25 spawns a pool on about one
            // hit in four.
            if (rndVal < actualCreationChance)
            {
                Action<ITarget> actionOnPoolEntered = delegate (ITarget t2)
                {
                    // The buff lasts 1.2 fixed timesteps, just over one step, so its damage
                    // continues only while the pool keeps invoking this callback.
                    Buff b = Buff.AddBuff(t2, tB, GetType(), Time.fixedDeltaTime * 1.2f, 1);
                    if (b != null)
                    {
                        b.OnFixedTimeUpdate += delegate ()
                        {
                            // PercentDamage is passed 0 damage and modifier 1 on every step.
                            PercentAction?.Invoke(tB, t2, 0, 1);
                            (t2 as UnitTarget).TakeDamage(tB.MyAttackers[0].Damage * actualDPSPercentage * Time.fixedDeltaTime, DamageType.NORMAL, tB.MyElement);
                            EnergyOnHitAction?.Invoke(tB, t2, tB.MyAttackers[0].Damage * actualDPSPercentage * Time.fixedDeltaTime, 1);
                            OnHitBuffAction?.Invoke(tB, t2, 1);
                        };
                        b.OnDie += delegate (IBaseControl bc)
                        {
                            OnKillAction?.Invoke(tB, t2, 1);
                            AoeOnKillAction?.Invoke(tB, t2, 1, 1);
                        };

                    }


                };
                // The pool is placed at the hit target's position, with its lifetime scaled by
                // modifier and the tower's element passed along.
                EffectsVisualManager.Link.SetUpAoeBurn(actualPoolAOE, actualDuration * modifier, actionOnPoolEntered, tB.MyElement, t.GlobalPosition);
            }
        };
    }

    private void OnValidate()
    {

    }
}
