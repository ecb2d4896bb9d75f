/// <summary>
/// Path point roles with NONE at zero as the default.
/// </summary>
public enum PathPointType
{
	NONE,
	START_POINT,
	FINISH_POINT,
	BASE_POINT
}
