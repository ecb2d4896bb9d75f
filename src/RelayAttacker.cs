/*
 * Starts an attack at the target's global position, or at point when there is no target, then
 * applies calculated damage with the given duration and percentage.
 */
using UnityEngine;

public class RelayAttacker : ModuleAttacker
{
	public void SimpleAttack(ITarget target, float duration, float percentage, Vector3 point = default)
	{

		if (target != null)
		{
			AttackStartEventRelay(target.GlobalPosition, target, null);
		}
		else
		{
			AttackStartEventRelay(point, target, null);
		}
		OnAttackConnectedTemplate(target, CalculateDamage(), duration, percentage, point, null);

	}
}
