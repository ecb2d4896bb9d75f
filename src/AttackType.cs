/// <summary>
/// GROUND is 1 and AIR is 2, so an unset type (0) attacks both ground and flying targets.
/// </summary>
public enum AttackType
{
	GROUND = 1,
	AIR = 2
}
