/// <summary>
/// Target filters with ALL at zero as the default.
/// </summary>
public enum TargetType
{
	ALL,
	UNITS,
	BUILDINGS,
	INFANTRY,
	PANZER
}
