/// <summary>
/// Upgrade rarities in order: Common 0, Rare 1, Legendary 2.
/// </summary>
public enum UpgradeType
{
	Common,
	Rare,
	Legendary
}
