/*
 * Tower side of the saboteur. It forwards mine spawns from its AI, pays Stability for each mine,
 * and routes attack starts to OnAttackTowerRelay. SpawnEnd rebuilds mine cap, stun duration and
 * AOE range from its combo modules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SabateurBase : TowerBase
{
    public event Action<List<Vector3>, List<SimpleMine>> MineSpawnEvent;

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        (myAI as SabateurAI).MineSpawnEvent += OnMineSpawnEvent;
    }

    private void OnMineSpawnEvent(List<Vector3> arg1, List<SimpleMine> arg2)
    {
        if (arg1 == null)
            return;
        MineSpawnEvent(arg1, arg2);
        // With three mines and StabilityMod 1, Stability drops by 300/30 = 10.
        Stability -= arg1.Count * 100 / ((30f) * StabilityMod);
    }
    protected override void OnAttackStartEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        OnAttackTowerRelay(target);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        (myAI as SabateurAI).MineSpawnEvent -= OnMineSpawnEvent;
    }
    private int minActivMines = 4;
    private float minStunDuration = 1.5f;
    public float StunDuration;
    public override void SpawnEnd()
    {
        base.SpawnEnd();
        SabateurAI ai = (myAI as SabateurAI);
        ai.MaxActiveMines = minActivMines;
        StunDuration = minStunDuration;
        // Stun and mine cap are reset first, so a later module of the same kind overwrites an
        // earlier one. AOE range gains multiply the current value, so they compound.
        foreach (var item in comboMods)
        {
            ModulePrototype p = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);
            if (p is DamageHeatUp)
            {
                if (p.level > 4)
                {
                    MyAttackers[0].AOERange += MyAttackers[0].AOERange * 0.3f;
                }
                else
                {
                    // Level 3 adds (3-1)*7.5% = 15%. Above level 4 the gain is a flat 30%.
                    MyAttackers[0].AOERange += MyAttackers[0].AOERange * ((p.level - 1) * 0.075f);
                }

            }
            if (p is AOEStunOnKill)
            {
                if (p.level > 4)
                {
                    StunDuration = minStunDuration + minStunDuration * (0.5f);
                }
                else
                {
                    // Level 3 gives 1.5*1.3 = 1.95, and above level 4 it is 2.25.
                    StunDuration = minStunDuration + minStunDuration * (p.level * 0.1f);
                }
            }
            if (p is Overkill)
            {
                if (p.level > 4)
                {
                    ai.MaxActiveMines = 15;
                }
                else
                {
                    // Level 4 gives 4+8 = 12 mines, and above level 4 the cap is 15.
                    ai.MaxActiveMines = minActivMines + 2 * p.level;
                }
            }
        }
    }
}
