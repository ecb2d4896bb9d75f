/// <summary>
/// Loading items in declaration order, from Map at 0 to GAME_DATA_PARSED at 5.
/// </summary>
public enum LOADING_ITEMS
{
	Map,
	Core,
	Path,
	DopPath,
	DropZones,
	GAME_DATA_PARSED
}
