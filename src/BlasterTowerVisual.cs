/*
 * Turns the tower toward the target and, once the turn tween finishes, flashes the muzzle at the
 * barrel. It then fires a projectile from asc and, on arrival, spawns the impact and reports the
 * hit through the supplied callback.
 */
using System;
using UnityEngine;
using DG.Tweening;
public class BlasterTowerVisual : TowerVisual {
    [SerializeField]
    private Transform LookPoint;
    [SerializeField]
    private Transform barrel;
    public float BulletSpeed;
    public TowerType effectType;
    public Animator MyAnimator;
    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected) {
        // Finishes a turn still in progress before starting the new one.
        if(lookTweener != null && lookTweener.IsActive()) {
            lookTweener.Complete();
        }
        LookAt(target.AttackPoint.position);
        // Relies on LookAt assigning lookTweener. The shot is only fired when this new turn
        // completes.
        lookTweener.onComplete += () =>
        {
            Shoot(target, OnAttackConnected);
        };
    }

    private void Shoot(ITarget target, Action<float, float, Vector3,ITarget> OnAttackConnected) {
        int id = 0;
        // The muzzle flash appears at the barrel, but the projectile is launched from asc. Both
        // use variant id 0.
        EffectsVisualManager.Link.SetMuzzle(barrel.position, barrel.rotation, effectType, myElement, id);
        EffectsVisualManager.Link.ShootProjectile(asc.position, asc.rotation, target.AttackPoint, BulletSpeed, () => {
                DoDamage(target, id,OnAttackConnected);
            }, effectType, myElement,id);
       
    }

    private void DoDamage(ITarget target, int id, Action<float, float,Vector3,ITarget> OnAttackConnected) {
        EffectsVisualManager.Link.SetImpact(target.AttackPoint.position, Quaternion.LookRotation(target.AttackPoint.position - transform.position), effectType, myElement, id);
        // Reports the connection with the fixed arguments 0 and 1, a zero vector and no target.
        OnAttackConnected?.Invoke(0f,1f,Vector3.zero,null);
    }

    void Update() {
        
    }
}
