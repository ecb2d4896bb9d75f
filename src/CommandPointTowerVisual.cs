/*
 * Animates a dual-attack tower: atk1 is a twin blaster driven by BlasterAnimator, and atk2 is a
 * rocket volley from left and right pods. Animator events arrive through the three
 * AnimatorEventRelay instances hooked up in Awake, and those events fire every shot. A volley
 * starts in StartAnimationFor2, which opens both pods. The left "Opened" event fires the first
 * rocket, and each "ShotFinished" fires the next one from the other side until atkNum reaches
 * zero. Then both pods close, and the left "Closed" event clears atk2.IsAnimating. The blaster
 * cycle starts in StartAnimationFor1, and its "LeftShot" and "RightShot" events fire at mTarget.
 */
using DG.Tweening;
using UnityEngine;

public class CommandPointTowerVisual : DualAttackerTowerVisual {

    public Animator LeftRocketAnimator;
    public Animator RightRocketAnimator;
    public AnimatorEventRelay LeftRelay;
    public AnimatorEventRelay RightRelay;
    public Transform[] LeftBarrel;
    public Transform[] RightBarrel;
    /// <summary>
    /// Rockets still to fire in the current volley. StartAnimationFor2 sets it to RocketShots, and
    /// each finished shot decrements it.
    /// </summary>
    int atkNum;

    public int RocketShots;
    public float RocketSpeed;
    public Transform RocketTarget;
    const string ATK_TRIGGER = "Attack";
    const string OPEN = "Open";
    const string CLOSE = "Close";

    public Animator BlasterAnimator;
    public AnimatorEventRelay BlasterRelay;
    public Transform LeftBlasterBarrel;
    public Transform RightBlasterBarrel;
    public float BlasterSpeed;
    /// <summary>
    /// Base value for the blaster animator speed, which is divided by the attack delay in
    /// StartAnimationFor1.
    /// </summary>
    const float BlasterAnimationDefaultTime = 0.8333f;
    const string BLASTER_TRIGGER = "Attack";
    const string BLASTER_SPEED = "Speed";
    const string BLASTER_INTERRUPED = "Interrupted";

    protected override void Awake() {
        base.Awake();
        LeftRelay.EventRelay += OnLeftEvent;
        RightRelay.EventRelay += OnRightEvent;
        BlasterRelay.EventRelay += OnBlasterAnimatorEvent;
    }

    private void OnRightEvent(string method) {
        switch (method) {
            case "ShotFinished":
                OnRightFinished();
                break;
            default:
                break;
        }
    }

    private void OnLeftEvent(string method) {
        switch (method) {
            case "Opened":
                LeftShoot();
                break;
            case "Closed":
                // Only the left pod's "Closed" event ends the rocket attack. The right relay
                // ignores "Closed".
                atk2.IsAnimating = false;
                break;
            case "ShotFinished":
                OnLeftFinished();
                break;
            default:
                break;
        }
    }

    private void OnLeftFinished() {
        // Sides alternate: a finished left shot hands over to the right pod while rockets remain,
        // otherwise both pods close.
        atkNum--;
        if (atkNum > 0) {
            RightShoot();
        }
        else {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
        }
    }

    void LeftShoot() {
        // A lost target ends the volley early by closing both pods.
        if(RocketTarget == null) {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
            return;
        }
        LeftRocketAnimator.SetTrigger(ATK_TRIGGER);
        // Picks the barrel so that each side walks through its barrels in order. With RocketShots
        // 4, the left side fires at atkNum 4 (index 0) and atkNum 2 (index 1).
        var ind = RocketShots/2 - atkNum /2;
        EffectsVisualManager.Link.SetMuzzle(LeftBarrel[ind].position, LeftBarrel[ind].rotation, TowerType.Rocket, atk2.MyElementType, 0);
        Messenger<string, float>.Broadcast("Play_sound", "plane_red_explo", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
        EffectsVisualManager.Link.ShootProjectile(LeftBarrel[ind].position, LeftBarrel[ind].rotation, RocketTarget, RocketSpeed, () => {
            // The lambda reads the RocketTarget field when the rocket lands, not when it is fired,
            // so it uses whatever target is current at that moment.
            OnRocketHit(RocketTarget);
        }, TowerType.Rocket, myElement);
    }

    private void OnRocketHit(Transform target) {
        // Each rocket passes 1/RocketShots as the second argument, for example 0.25 per rocket
        // with 4 shots.
        OnAttackConnected2.Invoke(0f, 1f / RocketShots, Vector3.zero, null);
        if (target != null) {
            EffectsVisualManager.Link.SetImpact(target.position, Quaternion.identity, TowerType.Rocket, atk2.MyElementType, 0);
        }
    }

    private void OnRightFinished() {
        atkNum--;
        if (atkNum > 0) {
            LeftShoot();
        }
        else {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
        }
    }

    void RightShoot() {
        if (RocketTarget == null) {
            LeftRocketAnimator.SetTrigger(CLOSE);
            RightRocketAnimator.SetTrigger(CLOSE);
            return;
        }
        RightRocketAnimator.SetTrigger(ATK_TRIGGER);
        // Uses atkNum+1 so the right side also starts at index 0. With RocketShots 4, the right
        // side fires at atkNum 3 (index 2-2=0) and atkNum 1 (index 2-1=1).
        var ind = RocketShots/2 - (atkNum+1)/2;
        EffectsVisualManager.Link.SetMuzzle(RightBarrel[ind].position, RightBarrel[ind].rotation, TowerType.Rocket, atk2.MyElementType, 0);
        Messenger<string, float>.Broadcast("Play_sound", "plane_red_explo", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
        EffectsVisualManager.Link.ShootProjectile(RightBarrel[ind].position, RightBarrel[ind].rotation, RocketTarget, RocketSpeed, () => {
            OnRocketHit(RocketTarget);
        }, TowerType.Rocket, myElement);
    }

    protected override void StartAnimationFor2(ITarget target) {
        base.StartAnimationFor2(target);
        // A rocket target that differs from the blaster's target interrupts a blaster cycle in
        // progress, so atk1 becomes free again.
        if (target != mTarget && atk1.IsAnimating) {
            BlasterAnimator.SetTrigger(BLASTER_INTERRUPED);
            atk1.IsAnimating = false;
        }
        RocketTarget = target.AttackPoint;
        // Opening both pods triggers the "Opened" event, which fires the first rocket, so atkNum
        // must be set first.
        atkNum = RocketShots;
        LeftRocketAnimator.SetTrigger(OPEN);
        RightRocketAnimator.SetTrigger(OPEN);
    }
    private void OnBlasterAnimatorEvent(string method) {
        switch(method) {
            case "LeftShot":
                LeftBlasterShoot();
                break;
            case "RightShot":
                RightBlasterShoot();
                break;
            case "ShotFinished":
                // End of the blaster animation marks atk1 idle.
                atk1.IsAnimating = false;
                break;
            default:
                break;
        }
    }

    void LeftBlasterShoot() {
        EffectsVisualManager.Link.SetMuzzle(LeftBlasterBarrel.position, LeftBlasterBarrel.rotation, TowerType.Blaster, atk1.MyElementType, 0);
        // mTarget is read again when the bolt lands, so the impact follows the current target.
        EffectsVisualManager.Link.ShootProjectile(LeftBlasterBarrel.position, LeftBlasterBarrel.rotation, mTarget.AttackPoint, BlasterSpeed, () => {
            OnBlasterHit(mTarget.AttackPoint);
        }, TowerType.Blaster, atk1.MyElementType);
    }
    void RightBlasterShoot() {
        EffectsVisualManager.Link.SetMuzzle(RightBlasterBarrel.position, RightBlasterBarrel.rotation, TowerType.Blaster, atk2.MyElementType, 0);
        EffectsVisualManager.Link.ShootProjectile(RightBlasterBarrel.position, RightBlasterBarrel.rotation, mTarget.AttackPoint, BlasterSpeed, () => {
            OnBlasterHit(mTarget.AttackPoint);
        }, TowerType.Blaster, atk1.MyElementType);
        // The right shot is the second bolt of the cycle, so atk1 counts as idle once it is out,
        // even before "ShotFinished".
        atk1.IsAnimating = false;
    }
    protected override void StartAnimationFor1(ITarget target) {
        base.StartAnimationFor1(target);
        // Scales playback so the animation fits the attack delay. For example, AttackDelay 0.5
        // gives speed 0.8333/0.5 ≈ 1.67.
        BlasterAnimator.SetFloat(BLASTER_SPEED, BlasterAnimationDefaultTime / atk1.AttackDelay);
        BlasterAnimator.SetTrigger(BLASTER_TRIGGER);
    }

    private void OnBlasterHit(Transform target) {
        // Each of the left and right bolts passes 0.5 as the second argument.
        OnAttackConnected1.Invoke(0f, 0.5f,Vector3.zero, null);
        if (target != null) {
            EffectsVisualManager.Link.SetImpact(target.position, Quaternion.identity, TowerType.Blaster, atk1.MyElementType, 0);
        }
    }
}
