/// <summary>
/// None is 0, so an unset bonus gives nothing; the others follow the order of PlatformType.
/// </summary>
public enum CurrentDropAreaBonus
{
	None,
	Damage,
	Speed,
	Range
}
