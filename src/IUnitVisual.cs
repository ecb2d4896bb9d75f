/*
 * Visual contract set up from stats; it exposes a collider and objects and takes buff effects.
 */
using UnityEngine;

public interface IUnitVisual
{
	void Init(UnitVisualStats stats);

	void Write(string v);

	CapsuleCollider VisualCollider { get; }

	GameObject RootObject { get; }

	GameObject MyGameObject { get; }

	void AddEffect(Buff buff);
}
