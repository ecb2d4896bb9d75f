/// <summary>
/// Target sizes in order: SMALL 0, MEDIUM 1, BIG 2.
/// </summary>
public enum SizeOfTarget
{
	SMALL,
	MEDIUM,
	BIG
}
