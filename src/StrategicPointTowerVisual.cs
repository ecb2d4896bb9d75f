/*
 * Drives a tower with two attackers: the first draws a laser beam and the second fires blaster
 * shots from two alternating barrels. The shared effects manager draws the beam and clears the
 * first attacker's animating flag when the beam finishes. A blaster shot at a target other than
 * mTarget also frees the first attacker. Hits are reported through the base class callbacks.
 */
using System.Collections;
using UnityEngine;

public class StrategicPointTowerVisual : DualAttackerTowerVisual
{
     public float BreakRange;
     public Transform LaserStartPoint;
     private ParticleSystem LaserEnd;
     private ParticleSystem LaserStart;
     private System.Action StopBeam;
     private Coroutine beamDrawingCoroutine;


     public Transform[] BlasterBarrelEnd;
     public float BlasterSpeed;
     private ushort atkNum;

    protected override void StartAnimationFor1(ITarget target)
    {
        base.StartAnimationFor1(target);
        StopBeam?.Invoke();
        // The beam lasts the attack delay and is limited to the attacker's max range; its end
        // callback lets the first attacker animate again.
        EffectsVisualManager.Link.DrawBeam(LaserStartPoint, target, atk1.MyElementType, atk1.AttackDelay, atk1.MaxRange,
            TowerType.Laser, () => { atk1.IsAnimating = false; });
        // The hit is reported as soon as the beam starts, with the attack delay as the first
        // value.
        OnAttackConnected1?.Invoke(atk1.AttackDelay, 1, Vector3.zero, null);
    }

    private IEnumerator DrawBeam(float shotDuration)
    {
        lineRender.positionCount = 2;
        lineRender.gameObject.SetActive(true);
        float startTime = Time.time;
        while (Time.time - startTime <= shotDuration)
        {
            if (mTarget == null || !mTarget.GameobjectIsAlive)
            {
                break;
            }

            LaserStart.transform.position = LaserStartPoint.position;
            LaserStart.transform.rotation = LaserStartPoint.rotation;
            LaserEnd.transform.position = mTarget.AttackPoint.position;
            LaserEnd.transform.LookAt(LaserStartPoint.position);
            lineRender.SetPosition(0, LaserStartPoint.position);
            lineRender.SetPosition(1, mTarget.AttackPoint
                .position);
            var tempVec = transform.position - mTarget.GlobalPosition;
            tempVec.y = 0;

            if (tempVec.sqrMagnitude > (atk1.MaxRange+BreakRange) * (atk1.MaxRange + BreakRange))
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if (mTarget != null && mTarget.GameobjectIsAlive) 
        {
            LaserStart.transform.position = LaserStartPoint.position;
            LaserStart.transform.rotation = LaserStartPoint.rotation;
            LaserEnd.transform.position = mTarget.AttackPoint.position;
            LaserEnd.transform.LookAt(LaserStartPoint.position);
            lineRender.SetPosition(0, LaserStartPoint.position);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            var tempVec = transform.position - mTarget.GlobalPosition;
            tempVec.y = 0;
            yield return new WaitForEndOfFrame();
        }
        Messenger<string, float,bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f,false, MessengerMode.DONT_REQUIRE_LISTENER);
        LaserStart.Stop();
        LaserEnd.Stop();
        lineRender.gameObject.SetActive(false);
        LaserStart = null;
        LaserEnd = null;
        lineRender = null;
        this.atk1.IsAnimating = false;
    }

    protected override void StartAnimationFor2(ITarget target)
    {
        base.StartAnimationFor2(target);
        // A blaster shot at a different target ends any beam and frees the first attacker.
        if (target != mTarget)
        {
            StopBeam?.Invoke();
            atk1.IsAnimating = false;
        }
        // atkNum%2 alternates the barrels 0, 1, 0 and so on; the ushort wraps from 65535, which is
        // odd, to 0, so the alternation continues.
        EffectsVisualManager.Link.SetMuzzle(BlasterBarrelEnd[atkNum%2].position, BlasterBarrelEnd[atkNum%2].rotation,TowerType.Blaster,atk2.MyElementType,0);
        EffectsVisualManager.Link.ShootProjectile(BlasterBarrelEnd[atkNum%2].position, BlasterBarrelEnd[atkNum%2].rotation, target.AttackPoint,
            BlasterSpeed,
            () => OnBlasterHit(target.AttackPoint),TowerType.Blaster, atk2.MyElementType,0);
        atkNum++;
    }

    void OnBlasterHit(Transform target)
    {
        // The hit is reported before the impact check. The impact plays only if the target's
        // transform still exists, because Unity compares destroyed objects equal to null.
        OnAttackConnected2.Invoke(0, 1, Vector3.zero, null);
        if (target != null)
        {
            EffectsVisualManager.Link.SetImpact(target.transform.position,Quaternion.identity,TowerType.Blaster,atk2.MyElementType,0);
        }
    }
}
