/*
 * Checks three battle rules by building objects inside the RulesScene.Load callback, then
 * advancing time with Engine.Run for simulated seconds or Engine.Frame for one frame, and
 * asserting on the events, fields and components that result. Each test keeps the objects it
 * builds in locals that the callback assigns, and it reads them after Load returns. The helpers at
 * the end build Combo and module assets with ScriptableObject.CreateInstance and wrap modules as
 * fitted slots for ComboResolver.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The battle's rules: a tower's shots kill a unit, buffs run out, module sets make combos.</summary>
public class BattleRulesTests
{
    [Fact]
    public void TowerShootsUnitToDeath()
    {
        Base tower = null, unit = null;
        BasicTarget target = null;
        RulesScene.Load(() =>
        {
            tower = new GameObject("Tower").AddComponent<Base>();
            tower.gameObject.AddComponent<TowerAI>();
            tower.gameObject.AddComponent<Attacker>().Init(new AttackStats(40, 100, AttackType.GROUND, DamageType.NORMAL, 5, 0, 0, 0, 1, new string[0], TargetType.ALL));
            unit = new GameObject("Unit").AddComponent<Base>();
            unit.transform.position = new Vector3(3, 0, 0);
            unit.gameObject.AddComponent<SphereCollider>();
            target = unit.gameObject.AddComponent<BasicTarget>();
            // With 100 HP and 40 per hit, as the events below record, the unit survives two hits
            // at 60 and 20 HP and dies on the third.
            target.MaxHP = target.HP = 100;
        });
        var events = new List<string>();
        unit.TakeDamageEvent += (damage, type) => events.Add("damage " + damage);
        // Listening to DieStartEvent as a visual does, so the death waits for the visual's DieEnd.
        unit.DieStartEvent += b => events.Add("die start");

        tower.SpawnItselfStart(0, tower.transform.position, null);
        unit.SpawnItselfStart(1, unit.transform.position, null);
        Engine.Run(1.5f);
        Assert.Equal(new[] { "damage 40", "damage 40" }, events);
        Assert.Equal(20f, unit.HP);

        Engine.Run(1f);
        // The third hit takes 20 HP to below zero, so death starts; after that the unit can no
        // longer be attacked and the tower finds no target in range.
        Assert.Equal(new[] { "damage 40", "damage 40", "damage 40", "die start" }, events);
        Assert.False(target.EnabledToAttack);
        Assert.Null(tower.MyAttackers[0].TargetsInRange());

        // This uses the Object equality operator, which sees a destroyed object as null;
        // Assert.NotNull and Assert.Null would compare the bare reference.
        Assert.True(unit != null);
        unit.DieEnd();
        // Destruction after DieEnd only shows once a frame has run.
        Engine.Frame();
        Assert.True(unit == null);
    }

    [Fact]
    public void BuffRunsOutUnlessRenewed()
    {
        Base unit = null;
        RulesScene.Load(() =>
        {
            unit = new GameObject("Unit").AddComponent<Base>();
            unit.gameObject.AddComponent<BasicTarget>();
        });
        Buff buff = Buff.AddBuff(unit, null, typeof(Burn), 1f);
        int ticks = 0, ends = 0;
        buff.OnFixedTimeUpdate += () => ticks++;
        buff.OnEnd += () => ends++;

        Engine.Run(0.5f);
        // A second Burn on the same unit gives null rather than a new buff, yet the timings show
        // it restarted the running one: at 1.3 s, past the first second, ends is still 0, and by
        // 1.8 s it is 1.
        Assert.Null(Buff.AddBuff(unit, null, typeof(Burn), 1f));
        Engine.Run(0.8f);
        Assert.Equal(0, ends);
        Assert.Same(buff, unit.GetComponent<Buff>());

        Engine.Run(0.5f);
        Assert.Equal(1, ends);
        Assert.True(unit.GetComponent<Buff>() == null);
        // About 75 ticks over the buff's 1.5 s life is one every 0.02 s; one tick either way is
        // allowed for where the run boundaries fall.
        Assert.InRange(ticks, 74, 76);
    }

    [Fact]
    public void ModuleSetResolvesToItsCombo()
    {
        ComboResolver resolver = null;
        RulesScene.Load(() => resolver = new GameObject("ComboResolver").AddComponent<ComboResolver>());
        // A combo with no modules serves as PlainTower, the answer when no listed combo matches.
        Combo plain = MakeCombo(TowerType.Default);
        Combo gatling = MakeCombo(TowerType.Gatling, Module<DamageUp>(), Module<AttackSpeedUp>());
        Combo laser = MakeCombo(TowerType.Laser, Module<DamageUp>(), Module<DamageUp>());
        resolver.PlainTower = plain;
        resolver.Combos.AddRange(new[] { gatling, laser });

        // The match ignores slot order, empty (null) slots and extra modules: AttackSpeedUp,
        // RangeUp and DamageUp contain Gatling's two. Laser needs DamageUp twice, so duplicates
        // count, and DamageUp with RangeUp fits neither and falls back to the plain tower.
        Assert.Same(gatling, ComboResolver.Link.ResolveCombo(Fitted(Module<AttackSpeedUp>(), null, Module<RangeUp>(), Module<DamageUp>())));
        Assert.Same(laser, ComboResolver.Link.ResolveCombo(Fitted(Module<DamageUp>(), Module<DamageUp>())));
        Assert.Same(plain, ComboResolver.Link.ResolveCombo(Fitted(Module<DamageUp>(), Module<RangeUp>())));
    }

    static Combo MakeCombo(TowerType type, params ModulePrototype[] modules)
    {
        Combo combo = ScriptableObject.CreateInstance<Combo>();
        combo.MyTowerType = type;
        combo.Modules.AddRange(modules);
        return combo;
    }

    /// <summary>
    /// Each call makes a new instance, so the fitted modules are never the ones stored in the
    /// combos and the resolver cannot match them by reference.
    /// </summary>
    static ModulePrototype Module<T>() where T : ModulePrototype => ScriptableObject.CreateInstance<T>();

    /// <summary>
    /// Every module, nulls included, becomes one slot, so a null stands for an empty slot.
    /// </summary>
    static List<ModulePrototypeInterLayer> Fitted(params ModulePrototype[] modules) =>
        new List<ModulePrototype>(modules).ConvertAll(m => new ModulePrototypeInterLayer { module = m });
}
