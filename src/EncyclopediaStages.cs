/// <summary>
/// New is 0: an entry is new until it has been read. Saved as numbers, so add members at the end.
/// </summary>
public enum EncyclopediaStages
{
	New,
	Know
}
