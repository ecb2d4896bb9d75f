/// <summary>
/// Chest selection modes; RandomUnstable is zero and so the default.
/// </summary>
public enum RandomChestType
{
	RandomUnstable,
	RandomStable,
	HasStable,
	NewStable,
	RandomByType
}
