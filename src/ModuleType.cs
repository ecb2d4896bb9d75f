/// <summary>
/// Module kinds; None is 6, not zero, so a default value is TowerBonus.
/// </summary>
public enum ModuleType
{
	TowerBonus,
	OnHit,
	OnKill,
	OnHitBuff,
	AOEonKill,
	AddAttacks,
	None,
	Other
}
