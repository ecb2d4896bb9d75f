/*
 * Keeps two beams drawn from the left and right barrel ends to the target while attacking and
 * removes them when the attack stops. DrawLaser makes DoAnimation draw each beam once per attack.
 */
using System;

/// <summary>
/// Drone that seeks target and stops when in range. Spams damage when in Range
/// </summary>
public class LaserDroneUnit : StalkerDroneUnit
{
    // Animation/particles stop
    Action LeftBeamStop;
    Action RightBeamStop;
    bool DrawLaser;
    protected override void DoAttack()
    {
        if (target != null)
        {
            // Damage goes through SimpleAttack using AttackDelay and a factor of 1.
            MyAttacker.SimpleAttack(target, MyAttacker.AttackDelay, 1);
        }
    }

    protected override void DoAnimation()
    {
        if (DrawLaser == false && target != null)
        {
            // Infinite duration keeps each beam until its returned stop action is invoked.
            LeftBeamStop = EffectsVisualManager.Link.DrawBeam(BarrelEndLeft, target, MyAttacker.MyElementType, float.PositiveInfinity , MyAttacker.MaxRange, EffectsType);
            RightBeamStop = EffectsVisualManager.Link.DrawBeam(BarrelEndRight, target, MyAttacker.MyElementType, float.PositiveInfinity, MyAttacker.MaxRange, EffectsType);
            DrawLaser = true;
        }
    }

    protected override void StopAttack()
    {
        base.StopAttack();
        // Resetting the flag and clearing both stop actions lets the next DoAnimation draw fresh
        // beams.
        DrawLaser = false;
        if (LeftBeamStop != null)
            LeftBeamStop();
        if (RightBeamStop != null)
            RightBeamStop();
        LeftBeamStop = null;
        RightBeamStop = null;
    }

}
