using System;
using UnityEngine;

public interface IBaseControl
{
	GameObject gameObject { get; }

	ITarget myTarget { get; }

	IAttacker[] MyAttackers { get; }

	int Side { get; }

	Race MyRace { get; }

	ObjectType MyObjectType { get; }

	float HP { get; }

	float MaxHP { get; }

	Vector3 GlobalPosition { get; }

	float SpeedFactor { get; set; }

	event Action SpawnStartEvent;

	event Action<IBaseControl> SpawnEndEvent;

	event Action<IBaseControl> DieStartEvent;

	/// <summary>
	/// Only towers level up, so the tower is passed.
	/// </summary>
	event Action<TowerBase> OnLevelUpEvent;

	/// <summary>
	/// Relays the attack starts of all attackers of this object.
	/// </summary>
	event Action<IAttacker, Vector3, ITarget, Action<float, float, Vector3, ITarget>> BaseAttackStartEvent;

	event Action<int> IJustHaveMadenCrit;

	event Action<string> IJustHaveEvaded;

	event Action<int, DamageType> TakeDamageEvent;

	void SpawnItselfStart(int side, Vector3 position, MyPath path);

	void SpawnEnd();

	void DieEnd();

	void SetUnitVisual(IUnitVisual visual);

	void SetAttackPoint(Transform point);
}
