/*
 * A dual volcano attacker that sets its area of effect to its maximum range before attacking.
 */
using UnityEngine;

public class VolcanoDualAttacker : DualAttacker {
	public override bool Attack (ITarget target)
	{
		AOERange = MaxRange;
		return base.Attack (target);
	}
}
