/// <summary>
/// OnHit is 0.
/// </summary>
public enum EffectType
{
	OnHit,
	OnDie,
	AOEOnKill
}
