/// <summary>
/// DamageAura is 0, so an unset aura module adds damage.
/// </summary>
public enum AuraType
{
	DamageAura,
	SpeedAura,
	RangeAura
}
