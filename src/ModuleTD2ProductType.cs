/// <summary>
/// Two product kinds; CRYSTAL is zero and so the default.
/// </summary>
public enum ModuleTd2ProductType
{
	CRYSTAL,
	BUFF
}
