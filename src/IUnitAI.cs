/*
 * Unit AI contract wired through SetComponent with a target, a movement, an attackers array, a
 * spawner and a view range. SetTurnedOn switches it, and StateChangedEvent passes two AIStatesEnum
 * values.
 */
using System;

public interface IUnitAI
{
	int Side { get; }

	void Die_Uninit();

	void SetSide(int side);

	void SetTurnedOn(bool turned);

	void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView);

	bool Enabled { get; }

	bool IsWaitingForAnimationEnd { get; set; }

	float RangeOfView { get; set; }

	event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

	void OnSpawnEnd();
}
