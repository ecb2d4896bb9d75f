using UnityEngine;

/// <summary>
/// Base class for AoE, will be tested on flamethrower, as mechanics are similar
/// </summary>
public class FlamethrowerAttacker : ModuleAttacker
{
    public Transform startPoint;
    public Transform dopPoint;

    float tmpAOERange = 2;
    float kF = 1.75f; // Managing Flame Length

	public override bool Attack(ITarget target)
	{
        // Resets the AOE range on every attack so the value used is always tmpAOERange.
        AOERange = tmpAOERange;
        // The flame end point is pushed forward along local Z in proportion to MaxRange; for
        // example, MaxRange 4 gives 4 * 1.75 = 7 units.
        dopPoint.localPosition = new Vector3(0, 0, MaxRange * kF);
        return Attack(target.AttackPoint.position, startPoint, dopPoint, target);
    }

}
