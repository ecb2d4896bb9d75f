/// <summary>
/// Races with NONE at zero; PROTOS is 2 and ZERG is 3.
/// </summary>
public enum Race
{
	NONE,
	TERRAN,
	PROTOS,
	ZERG
}
