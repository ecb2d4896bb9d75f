/// <summary>
/// None is 0 and means "stay in the current state" when a state handler returns it.
/// </summary>
public enum AIStatesEnum
{
	None,
	AttackState,
	HomeTargetState,
	PathMoveState,
	TurnedOffState
}
