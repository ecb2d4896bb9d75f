using System;
using UnityEngine;

public interface IAttacker
{
	bool ReadyToFire { get; }

	/// <summary>
	/// Seconds between two shots.
	/// </summary>
	float AttackDelay { get; }

	float Damage { get; set; }

	float BaseDamage { get; set; }

	float AttackSpeed { get; set; }

	float BaseAttackSpeed { get; set; }

	float DPS { get; }

	float MaxRange { get; set; }

	float BaseRange { get; set; }

	float AOERange { get; set; }

	/// <summary>
	/// Arg1 - attacker, Arg2 - target point, Arg3 - target (may be null), Arg4 - callback for the
	/// hit: duration, percentage, point, replacing target.
	/// </summary>
	event Action<IAttacker, Vector3, ITarget, Action<float, float, Vector3, ITarget>> AttackStartEvent;

	event Action<IAttacker, ITarget> TargetInRange;

	event Action<IAttacker, ITarget> TargetGoOutOfRange;

	event Action<IAttacker> ReadyToFireEvent;

	/// <summary>
	/// Arg - total crit damage.
	/// </summary>
	event Action<int> IJustHaveMadenCrit;

	void SetSide(int side);

	bool Attack(ITarget target);

	bool CanPossiblyAttack(ITarget target, bool ignoreInvisible = false);

	bool IsInRange(ITarget target);

	float SqrRangeToTarget(ITarget target);

	/// <summary>
	/// Null when nothing attackable is in range.
	/// </summary>
	ITarget[] TargetsInRange();

	void OnSpawnEnd();

	void Die_Uninit();
}
