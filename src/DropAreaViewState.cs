/// <summary>
/// UNAVALEBLE is 0, so a new drop area gets its visible look the first time it becomes available.
/// </summary>
public enum DropAreaViewState
{
	UNAVALEBLE,
	VISIBLE,
	SELECT
}
