/*
 * A volcano attacker that widens its area of effect to its full maximum range before each attack.
 */
using UnityEngine;

public class VolcanoAttacker : ModuleAttacker {
	public override bool Attack (ITarget target)
	{
		AOERange = MaxRange;
		return base.Attack (target);
	}
}
