/// <summary>
/// Spawn styles with DEFAULT at zero, followed by PAIR and FIVE.
/// </summary>
public enum UnitSpawnStyle
{
	DEFAULT,
	PAIR,
	FIVE
}
