/// <summary>
/// Skill kinds; DoubleDamage is zero and so the default.
/// </summary>
public enum SkillType
{
	DoubleDamage,
	Stun,
	Energy
}
