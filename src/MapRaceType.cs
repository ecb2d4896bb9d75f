/// <summary>
/// Map races Terran 0, Zerg 1 and Protos 2; these do not line up with Race, which puts NONE first
/// and PROTOS before ZERG.
/// </summary>
public enum MapRaceType
{
	Terran,
	Zerg,
	Protos
}
