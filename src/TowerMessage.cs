/// <summary>
/// Tower message kinds: LevelUp is 0 and Combo is 1.
/// </summary>
public enum TowerMessage
{
	LevelUp,
	Combo
}
