/*
 * Plays a tower's two attacks: a continuous laser beam for attack 1 and an alternating rocket
 * volley from left and right launchers for attack 2. The beam runs as a coroutine that follows the
 * target each frame, then tears down its line, particles and loop sound. A new laser attack stops
 * the old coroutine first and reuses the effects that are still live. The volley is driven by
 * animator events: Open fires the first left rocket, each ShotFinished fires the next rocket from
 * the other side while atkNum counts down, and the left launcher's Closed event clears
 * atk2.IsAnimating. Starting a rocket attack on a different target also ends any running beam.
 */
using System.Collections;
using UnityEngine;

public class TacticalPointVisual : DualAttackerTowerVisual
{
    /// <summary>
    /// Extra slack added to atk1.MaxRange before the beam breaks; the range check in DrawBeam
    /// ignores height.
    /// </summary>
    public float BreakRange;
    public Transform LaserStartPoint;
    /// <summary>
    /// These particle effects and lineRender belong to one live beam; they are non-null only while
    /// it runs and are nulled together at teardown.
    /// </summary>
    private ParticleSystem LaserEnd;
    private ParticleSystem LaserStart;
    private Coroutine beamDrawingCoroutine;

    public Animator LeftRocketAnimator;
    public Animator RightRocketAnimator;
    public AnimatorEventRelay LeftRelay;
    public AnimatorEventRelay RightRelay;
    public Transform[] LeftBarrel;
    public Transform[] RightBarrel;

    /// <summary>
    /// Rockets still to fire in the current volley; set to RocketShots when a volley starts and
    /// lowered by one as each shot finishes.
    /// </summary>
    private int atkNum;
    public int RocketShots;
    public float RocketSpeed;
    public Transform RocketTarget;

    /// <summary>
    /// These trigger names must match the parameters on both rocket animators.
    /// </summary>
    private static readonly string ATK_TRIGGER = "Attack";
    private static readonly string OPEN = "Open";
    private static readonly string CLOSE = "Close";

    protected override void StartAnimationFor1(ITarget target)
    {
        base.StartAnimationFor1(target);
        // Stopping the old coroutine skips its teardown, so lineRender stays non-null and the
        // block below is skipped: the existing beam, sound and effects carry on into the new shot.
        if(beamDrawingCoroutine != null)
        {
           StopCoroutine(beamDrawingCoroutine);
        }
        OnAttackConnected1?.Invoke(atk1.AttackDelay, 1, Vector3.zero, null);
        if (lineRender == null)
        {
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, true, MessengerMode.DONT_REQUIRE_LISTENER);
            lineRender = EffectsVisualManager.Link.GetEffect(TowerType.Laser, atk1.MyElementType, 0).GetComponent<LineRenderer>();
            LaserStart = EffectsVisualManager.Link.SetMuzzle(LaserStartPoint.position, LaserStartPoint.rotation, TowerType.Laser, atk1.MyElementType, 0);
            LaserEnd = EffectsVisualManager.Link.SetImpact(mTarget.AttackPoint.position, Quaternion.LookRotation(mTarget.AttackPoint.position - LaserStartPoint.position), TowerType.Laser, atk1.MyElementType, 0);
        }
   
        beamDrawingCoroutine = StartCoroutine(DrawBeam(atk1.AttackDelay));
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
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            Vector3 temp = transform.position - mTarget.GlobalPosition;
            temp.y = 0;

            // Squared horizontal distances are compared: with MaxRange 10 and BreakRange 2, the
            // beam breaks once sqrMagnitude exceeds 144, which is beyond 12 units.
            if(temp.sqrMagnitude > (atk1.MaxRange + BreakRange) * (atk1.MaxRange + BreakRange))
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
        // After a timeout with a living target, the beam is placed once more and held for another
        // frame; a lost target skips this.
        if(mTarget != null && mTarget.GameobjectIsAlive)
        { 
            LaserStart.transform.position = LaserStartPoint.position;
            LaserStart.transform.rotation = LaserStartPoint.rotation;

            LaserEnd.transform.position = mTarget.AttackPoint.position;
            LaserEnd.transform.LookAt(LaserStartPoint.position);

            lineRender.SetPosition(0, LaserStartPoint.position);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            Vector3 temp = transform.position - mTarget.GlobalPosition;
            temp.y = 0;
            yield return new WaitForEndOfFrame();
        }
        
        // Teardown clears the references so the next laser attack builds fresh effects and
        // restarts the loop sound; atk1.IsAnimating is cleared last.
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, false, MessengerMode.DONT_REQUIRE_LISTENER);        
        LaserStart.Stop();
        LaserEnd.Stop();
        lineRender.gameObject.SetActive(false);
        LaserStart = null;
        LaserEnd = null;
        lineRender = null;
        atk1.IsAnimating = false;
    }

    protected override void Awake()
    {
        base.Awake();        
        // Both launchers' events come here, but only the left handler reacts to Opened and Closed,
        // so the volley starts and ends on the left side.
        LeftRelay.EventRelay += OnLeftEvent;
        RightRelay.EventRelay += OnRightEvent;
    }

    void OnRightEvent(string method)
    {
        switch (method)
        {
            case "ShotFinished":
                OnRightFinished();
                break;
        }
    }

    void OnLeftEvent(string method)
    {
        switch (method)
        {
            case "Opened":
                LeftShoot();
                break;
            case "Closed":
                atk2.IsAnimating = false;
                break;
            case "ShotFinished":
                OnLeftFinished();
                break;
        }
    }

    /// <summary>
    /// After a left rocket, any next rocket comes from the right, so shots alternate sides until
    /// atkNum reaches zero and both launchers close.
    /// </summary>
    private void OnLeftFinished()
    {
        atkNum--;
        if(atkNum > 0)
        {
            RightShoot();
        }
        else
        {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
        }
    }

    private void LeftShoot()
    {
        // If the target transform is gone, both launchers close instead of firing.
        if(RocketTarget == null)
        {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
            return;
        }
        LeftRocketAnimator.SetTrigger(ATK_TRIGGER);

        // With RocketShots 4, left shots happen at atkNum 4 and 2, giving barrels 0 and 1.
        int barrelNum = RocketShots / 2 - atkNum / 2;

        EffectsVisualManager.Link.SetMuzzle(LeftBarrel[barrelNum].position, LeftBarrel[barrelNum].rotation, TowerType.Rocket,
            atk2.MyElementType, 0);

        EffectsVisualManager.Link.ShootProjectile(LeftBarrel[barrelNum].position, LeftBarrel[barrelNum].rotation,
            RocketTarget, RocketSpeed, () =>
            {
                // The callback reads RocketTarget when the rocket lands, not when it was fired.
                OnRocketHit(RocketTarget);
            }, TowerType.Rocket, atk2.MyElementType, 0);
    }

    private void OnRocketHit(Transform target)
    {
        // Each rocket passes 1/RocketShots, so four rockets pass 0.25 each, against the single 1
        // the laser passes.
        OnAttackConnected2?.Invoke(0, 1f/RocketShots, Vector3.zero, null);
        if (target != null)
            EffectsVisualManager.Link.SetImpact(target.position, Quaternion.identity, TowerType.Rocket, atk2.MyElementType, 0);

    }

    private void OnRightFinished()
    {
        atkNum--;
        if (atkNum > 0)
        {
            LeftShoot();
        } else
        {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
        }
    }

    private void RightShoot()
    {
        if (RocketTarget == null)
        {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
            return;
        }
        RightRocketAnimator.SetTrigger(ATK_TRIGGER);

        // The +1 pairs right shots with left ones: with RocketShots 4, right shots happen at
        // atkNum 3 and 1, giving barrels 0 and 1.
        int barrelNum = RocketShots / 2 - (atkNum + 1) / 2;
        EffectsVisualManager.Link.SetMuzzle(RightBarrel[barrelNum].position, RightBarrel[barrelNum].rotation, TowerType.Rocket,
            atk2.MyElementType, 0);

        EffectsVisualManager.Link.ShootProjectile(RightBarrel[barrelNum].position, RightBarrel[barrelNum].rotation,
            RocketTarget, RocketSpeed, () =>
            {
                OnRocketHit(RocketTarget);
            }, TowerType.Rocket, atk2.MyElementType, 0);
    }

    protected override void StartAnimationFor2(ITarget target)
    {
        base.StartAnimationFor2(target);

        // Switching to a different target while a beam is live ends the beam with the same
        // teardown DrawBeam uses.
        if(target != mTarget && lineRender != null)
        {
            if (beamDrawingCoroutine != null)
            {
                StopCoroutine(beamDrawingCoroutine);
            }

            Messenger<string, float, bool>.Broadcast("PlayLoopSound", "lightning_loop", 0.1f, false, MessengerMode.DONT_REQUIRE_LISTENER);
            LaserStart.Stop();
            LaserEnd.Stop();
            lineRender.gameObject.SetActive(false);
            LaserStart = null;
            LaserEnd = null;
            lineRender = null;
            atk1.IsAnimating = false;
        }

        RocketTarget = target.AttackPoint;
        // Opening both launchers starts the volley; the left relay's Opened event fires the first
        // rocket.
        atkNum = RocketShots;
        LeftRocketAnimator.SetTrigger(OPEN);
        RightRocketAnimator.SetTrigger(OPEN);
    }
}
