/// <summary>
/// Saved as numbers, so add members at the end.
/// </summary>
public enum EncyclopediaType
{
	Modules,
	Towers,
	Units
}
