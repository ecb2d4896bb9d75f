/// <summary>
/// NORMAL is 0. TIME and FIX_DAMAGE bypass shields and element scaling.
/// </summary>
public enum DamageType
{
	NORMAL,
	TIME,
	FIX_DAMAGE
}
