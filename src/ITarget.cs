/*
 * Damageable target contract. TakeDamage takes a float amount while TakeDamageEvent passes an int,
 * and HP, MaxHP and Armor can all be set from outside. Its lifecycle runs through OnSpawnEnd, a
 * die method and Die_Uninit, and events cover the start of death, state changes and evasion.
 */
using System;
using UnityEngine;

public interface ITarget
{
	event Action<int, DamageType> TakeDamageEvent;

	float Armor { get; set; }

	bool HasFly { get; set; }

	bool IsInvisible { get; set; }

	string ObjectId { get; }

	event Action<ITarget> DieStartEvent;

	event Action<ITarget> StateChangedEvent;

	bool EnabledToAttack { get; set; }

	float HP { get; set; }

	float MaxHP { get; set; }

	ArmorType MyArmorType { get; }

	float EvasionChance { get; }

	int Side { get; }

	ObjectType TargetType { get; }

	Vector3 LocalPosition { get; }

	Vector3 GlobalPosition { get; }

	bool GameobjectIsAlive { get; }

	void OnSpawnEnd(bool shoulActivate);

	void SetSide(int side);

	void TakeDamage(float damage, DamageType type);

	void DieMotherFuckerDie();

	void Die_Uninit();

	Collider targetCollider { get; }

	event Action IJustHaveEvaded;

	void AddShield(int count);

	SizeOfTarget TargetSize { get; }

	Transform AttackPoint { get; set; }

	IUnitVisual MyUnitVisual { get; set; }

	/// <summary>
	/// The setter takes a CapsuleCollider, but targetCollider exposes it as a general Collider.
	/// </summary>
	void SetTargetCollider(CapsuleCollider collider);
}
