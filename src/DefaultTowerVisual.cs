/*
 * Plays a single-barrel attack: it turns toward the target and, once the turn tween completes,
 * triggers the attack animation and muzzle flash. It then fires a projectile from asc, spawns an
 * impact on arrival and reports the hit. Update keeps MoveTower yawed toward the current target.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DefaultTowerVisual : TowerVisual {

    public TowerType EffectType;
    public float BulletSpeed;
    [SerializeField]
    private Animator myAnim;
    [SerializeField]
    private GameObject projectilePrefab;
    private ParticleSystem selectedFlash;

    List<GameObject> projectiles = new List<GameObject>();

    private Action<float, float, Vector3,ITarget> damageAction;
    private const string animString = "Attack";

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected) {
        LookAt(target.AttackPoint.position);
        // Relies on LookAt assigning lookTweener, so the shot waits until the turn finishes.
        lookTweener.onComplete += () =>
        {
            Shoot(target,OnAttackConnected);
        };
    }

    private void Shoot(ITarget target, Action<float, float, Vector3,ITarget> onAttackConnected) {
        myAnim.SetTrigger(animString);
        EffectsVisualManager.Link.SetMuzzle(asc.position, asc.rotation, EffectType, myElement, 0);
        EffectsVisualManager.Link.ShootProjectile(asc.position, asc.rotation, target.AttackPoint, BulletSpeed, () => {
            DoDamage(target, onAttackConnected);
        }, EffectType, myElement);
    }

    private void DoDamage(ITarget target, Action<float, float, Vector3,ITarget> OnAttackConnected) {
        // Uses Unity's overloaded null check on this, so a tower destroyed while the projectile
        // was in flight skips the impact effect. The hit is still reported below.
        if(EffectsVisualManager.Link != null && target != null && target.AttackPoint != null && this != null) {
            EffectsVisualManager.Link.SetImpact(target.AttackPoint.position, Quaternion.LookRotation(target.AttackPoint.position - transform.position), EffectType, myElement, 0);
        }
        if(OnAttackConnected != null) {
            // Reports the hit with the fixed arguments 0 and 1, a zero vector and no target.
            OnAttackConnected.Invoke(0f,1f, Vector3.zero, null);
        }
    }

    Vector3 posT;

    void Update() {
        if (mTarget != null) {
            posT = mTarget.GlobalPosition;
            // Flattens the aim point to the tower's own height, so MoveTower only turns around the
            // vertical axis.
            posT.y = MoveTower.position.y;
            MoveTower.LookAt(posT);
        }
    }
}
