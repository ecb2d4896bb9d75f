/// <summary>
/// None is 0 and is never a category; ALL stands for every category together.
/// </summary>
public enum ChestModuleType
{
	None,
	ATTACK,
	BASE,
	BUFF,
	DEBUFF,
	ECONOMY,
	MISC,
	ONKILL,
	ALL
}
