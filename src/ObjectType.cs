/// <summary>
/// Object kinds with NONE at zero as the default.
/// </summary>
public enum ObjectType
{
	NONE,
	BARRACK,
	CASTLE,
	TOWER,
	UNIT,
	INFANTRY,
	PANZER
}
