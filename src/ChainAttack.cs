/*
 * Builds an extra attack that jumps from target to target. CalculateEffects folds the other
 * modules, including those reached through Mirror, into a damage-retention factor and a jump
 * range, then returns a closure. Each call of that closure starts DoChainAttack. DoChainAttack
 * picks a nearby living target, scales the damage and hands the hit to the visual manager. The hit
 * callback deals the damage, fires the effects and recurses with one jump fewer, sharing one list
 * of struck targets across the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChainAttack_1", menuName = "Mode/AddAttacks/ChainAttack", order = 1)]
public class ChainAttack : AddAttacksModule
{
	[Tooltip("Количество целей")]
	public int TargetsCount;
	[Tooltip("Сколько урона остаёться после каждого прыжка")]
	public float DamagePassed;
	[Tooltip("максимальное расстояние прыжка")]
	public float DistanceMax;
	/// <summary>
	/// RangeUpBonus and AoeUpBonus are indexed by module level minus one, so levels must run from 1
	/// to the array length.
	/// </summary>
	[Tooltip("Бонус к максимальному расстоянию прыжка от RangeUp")]
	public float[] RangeUpBonus;
	[Tooltip("Бонус к максимальному расстоянию прыжка от AOEUp")]
	public float[] AoeUpBonus;
    /// <summary>
    /// These multiply the already scaled modifier before it is passed to the matching callback.
    /// </summary>
    public float OnHitModifier;
    public float OnHitBuffModifier;
    public float OnKillModifier;
    public float AoeOnKillModifier;

    public override Action<TowerBase, ITarget, float, float, float> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, Action<TowerBase, ITarget, float, float> onHit, Action<TowerBase, ITarget, float> onHitBuff, Action<TowerBase, ITarget, float> onKill, Action<TowerBase, ITarget, float, float> aOEOnKill, out List<MTrine<Type, Type, bool>> modRelationships)
	{
        modRelationships = new List<MTrine<Type, Type, bool>>();
		bool passed = false;
		desc = new List<string>();
		string descLevel = string.Empty;
		int number = 0;

		float actualDamagePassed = DamagePassed;
		float actualDistanceMax = DistanceMax;

		for (int i = 0; i < modules.Length; i++)
		{
			// The first entry whose type equals this module's type is skipped once. Later matches
			// are processed like any other module.
			if (!passed && modules[i].GetType() == GetType())
			{
				passed = true;
				continue;
			}
			ModulePrototypeInterLayer modInter = modules[i];
			if (modules[i].module is Mirror)
			{
				// A Mirror entry stands in for the module at the index it returns. A return of -1
				// keeps the Mirror entry itself.
				int mirrorId = (modules[i].module as Mirror).GetMirrorValue(modules, i);
				if (mirrorId != -1)
					modInter = modules[mirrorId];
			}
			if (modInter.module is ChainAttack)
			{
				// Retention stacks on the remaining loss: new = 1 - (1 - a)(1 -
				// b·SelfStackPercent). For a = 0.6, b = 0.6 and SelfStackPercent = 0.5 this gives
				// 1 - 0.4·0.7 = 0.72.
				float additionaldmg = (1 - (1 - actualDamagePassed) * (1 - ((modInter.module as ChainAttack).DamagePassed * SelfStackPercent)) - actualDamagePassed);
				actualDamagePassed += additionaldmg;
				modRelationships.Add(new MTrine<Type, Type, bool>(GetType(), typeof(ChainAttack), false));
			}
			if (modInter.module is RangeUp)
				actualDistanceMax += RangeUpBonus[modInter.level - 1];
			if (modInter.module is AOEUp)
				actualDistanceMax += AoeUpBonus[modInter.level - 1];
			LevelUp.MakeDescStringForMe(modInter, ref number, ref descLevel);
		}

		Action<TowerBase, ITarget, float, float, float> resultAction = delegate (TowerBase tB, ITarget target, float damage, float delay, float modifier)
		{
			DoChainAttack(tB, target, damage, delay, modifier, onHit, onHitBuff, onKill, aOEOnKill, actualDamagePassed, actualDistanceMax, TargetsCount);
		};
		return resultAction;
	}

	private void DoChainAttack(TowerBase tB, ITarget target, float damage, float delay, float modifier,
		Action<TowerBase, ITarget, float, float> onHit, Action<TowerBase, ITarget, float> onHitBuff, Action<TowerBase, ITarget, float> onKill, Action<TowerBase, ITarget, float, float> aOEOnKill,
		float damageDecrease, float actualDistMax, int count, List<ITarget> affectedTargets = null)
	{
		// count is the number of jumps left, and reaching 0 ends the chain.
		if (count == 0)
			return;
		if (affectedTargets == null)
			affectedTargets = new List<ITarget>();

		// The current target is recorded before the search, so the chain never jumps back to it.
		affectedTargets.Add(target);

		Collider[] colliders = Physics.OverlapSphere(target.GlobalPosition, actualDistMax, 512, QueryTriggerInteraction.Ignore);
		float minimal = float.MaxValue, d;
		ITarget BestTarget = null;
		foreach (Collider c in colliders)
		{
			ITarget itarget = c.GetComponent<ITarget>();
            if (itarget != null)
			{
				if(itarget.HP > 0)
				{
					if (!affectedTargets.Contains(itarget))
					{
						// Prefers the candidate whose distance is closest to half the jump range.
						// With range 10, a target 5 away scores 0, while targets 1 or 9 away both
						// score 4.
						d = Mathf.Abs(Vector3.Distance(target.GlobalPosition, itarget.GlobalPosition) - (actualDistMax / 2));
						if (minimal > d)
						{
							minimal = d;
							BestTarget = itarget;
						}
					}
				}
			}
		}
        if (BestTarget == null)
		{
			return;
		}
		// Damage and modifier shrink on every jump: 100 damage at 0.72 retention becomes 72, then
		// 51.84.
		damage *= damageDecrease;
		modifier *= damageDecrease;

		// Runs only when the visual manager invokes it. The target may have died by then, so HP is
		// checked again before any effect.
		Action OnCollision =  delegate {
            if (BestTarget.HP <= 0)
                return;
            onHitBuff?.Invoke(tB, BestTarget, modifier * OnHitBuffModifier);
            onHit?.Invoke(tB, BestTarget, damage, modifier * OnHitModifier);
            (BestTarget as UnitTarget).TakeDamage(damage, DamageType.NORMAL, tB.MyElement, tB.MyAttackers[0] as ModuleAttacker);
            if (BestTarget.HP < 0)
            {
                onKill?.Invoke(tB, BestTarget, modifier * OnKillModifier);
                aOEOnKill?.Invoke(tB, BestTarget, 1, modifier * AoeOnKillModifier);
            }
            DoChainAttack(tB, BestTarget, damage, delay, modifier, onHit, onHitBuff, onKill, aOEOnKill, damageDecrease, actualDistMax, --count, affectedTargets);
        };
		EffectsVisualManager.Link.DrawAdditionalAttack(tB.MyElement, tB.MyTowerType.ToString(), OnCollision, target, 0, new ITarget[] { BestTarget });
	}
}
