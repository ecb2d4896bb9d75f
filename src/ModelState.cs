/// <summary>
/// Model states: IDLE is 0, WALK 1 and DIE 2.
/// </summary>
public enum ModelState
{
	IDLE,
	WALK,
	DIE
}
