/// <summary>
/// None is 0, so a buff without a tag stacks only with buffs of its own type.
/// </summary>
public enum BuffTag
{
	None,
	Control,
	DamageAura,
	SpeedAura,
	RangeAura,
	Immortality,
	PercentDamage,
	Consumable
}
