/// <summary>
/// Transaction kinds numbered in order from ARRAY at 0 to COMBO at 9.
/// </summary>
public enum TransactionType
{
	ARRAY,
	MODULE,
	DUST,
	CRYSTAL,
	GOLD,
	MODULE_MANAGER,
	BUFF,
	TOWER,
	SKILL,
	COMBO
}
