/*
 * When the OrbitalPlatformBase raises TargetsPickedEvent, each picked target gets a targeting
 * circle and line after a staggered delay. A projectile then falls from Height above the target,
 * and the RelayAttacker applies the hit when it lands. OnAttackEvent stays empty, so hits come
 * only through this event path. Spawn and stealth tween between the element material and a copy of
 * StealthMaterial. AddEvents and UnSubscribe must stay paired, and both need MyBase to be an
 * OrbitalPlatformBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

public class DiscreteOrbitalPlatformTowerVisual : TowerVisual
{
    public ParticleSystem RadarPS1;
    public ParticleSystem RadarPS2;
    public RelayAttacker attacker;
    public TowerType ProjectilesType;
    public float Height;
    public float Speed;

    protected virtual void OnTargetsPicked(List<ITarget> targets, List<float> Damages)
    {
        float Delay;
        // Spreads the start times over 24% of AttackDelay. Example: AttackDelay 2 with 5 targets
        // gives 0.48 / 4 = 0.12 s, so starts fall at 0, 0.12 … 0.48 s. One target or none gives 0,
        // which also avoids a zero divisor.
        if (targets.Count > 1) Delay = attacker.AttackDelay * 0.24f / (targets.Count - 1);
        else Delay = 0;
        for (int i = 0; i < targets.Count; i++) 
        {
            StartCoroutine(ShowTargeting(targets[i], i * Delay, ProjectilesType));
        }
    }

    protected override void AddEvents()
    {
        base.AddEvents();
        (MyBase as OrbitalPlatformBase).TargetsPickedEvent += OnTargetsPicked;
    }

    protected IEnumerator ShowTargeting(ITarget t, float delay, TowerType type, int AddID = 0, float DamagePercent = 1f)
    {
        yield return new WaitForSeconds(delay);

        // The circle (effect index 0) and the line (index 1) track the target's attack point for
        // 55% of AttackDelay, and the falling projectile is timed to end inside that window.
        TargetingCircle circle = EffectsVisualManager.Link.GetEffect(TowerType.OrbitalPlatform, myElement, 0).GetComponent<TargetingCircle>();
        circle.Follow(t.AttackPoint, attacker.AttackDelay * 0.55f);
        circle.gameObject.SetActive(true);

        TargetingLine line = EffectsVisualManager.Link.GetEffect(TowerType.OrbitalPlatform, myElement, 1).GetComponent<TargetingLine>();
        line.Follow(t.AttackPoint, attacker.AttackDelay * 0.55f);
        line.gameObject.SetActive(true);

        // Holds the launch back so the Height / Speed flight ends at the 55% mark. Example:
        // AttackDelay 2 gives 1.1 s, and Height 10 with Speed 20 flies for 0.5 s, so the launch
        // waits 0.6 s. A longer flight is clamped so it fires at once.
        float timeToFly = Height / Speed;
        
        StartCoroutine(ShootAfterDelay(Mathf.Max(0, attacker.AttackDelay * 0.55f - timeToFly), t, type, AddID, DamagePercent,line, circle));
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
    }

    protected virtual IEnumerator ShootAfterDelay(float delay, ITarget target, TowerType type, int AddID, float DamagePercent, TargetingLine line, TargetingCircle circle)
    {

        yield return new WaitForSeconds(delay);
        // For a live target, the projectile starts straight above its attack point, faces down and
        // homes on it. On arrival the markers are hidden and the hit lands with DamagePercent.
        if (target.HP > 0 && target.GameobjectIsAlive)
        {

            EffectsVisualManager.Link.ShootProjectile(target.AttackPoint.position + Vector3.up * Height, Quaternion.LookRotation(Vector3.down, Vector3.forward), target.AttackPoint, Speed, () =>
            {
                circle.gameObject.SetActive(false);
                line.gameObject.SetActive(false);
                EffectsVisualManager.Link.SetImpact(target.AttackPoint.position, Quaternion.identity, type, myElement, AddID);
                attacker.SimpleAttack(target, 0, DamagePercent, Vector3.zero);
            }, type, myElement, AddID);
        }
        else
        {
            // If the target is gone and there is an area range, the strike still falls on the
            // circle's last position and hits by point with a null target. With no area range
            // nothing is fired.
            if (attacker.AOERange > 0)
            {
                EffectsVisualManager.Link.ShootProjectile(circle.transform.position + Vector3.up * Height, Quaternion.LookRotation(Vector3.down, Vector3.forward), circle.transform, Speed, () =>
                {
                    EffectsVisualManager.Link.SetImpact(circle.transform.position, Quaternion.identity, type, myElement, AddID);
                    attacker.SimpleAttack(null, 0, DamagePercent, circle.transform.position);
                    circle.Disable();
                    circle.gameObject.SetActive(false);
                    line.gameObject.SetActive(false);
                }, type, myElement, AddID);
            }
        }
    }
    private void Update()
    {
        // Turns the tower mesh 5 degrees per second about its vertical axis.
        MoveTower.transform.Rotate(0,5 * Time.deltaTime,0f);
    }

    protected override void SetUpEffects()
    {
        if (RadarPS1 != null)
        {
            RadarPS1.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
            RadarPS1.gameObject.SetActive(true);
            
        }
        if (RadarPS2 != null)
        {
            RadarPS2.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
            RadarPS2.gameObject.SetActive(true);
            
        }
    }

    protected override void OnSpawnStartEvent()
    {
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Object.Instantiate(StealthMaterial);
        }

        TweenInvisible(false, SpawnTime);

        // Material, effects and SpawnEnd wait for the fade-in tween to finish. With no tweener,
        // effects and SpawnEnd run at once.
        if (spawnTweener != null)
        {
            spawnTweener.onComplete += () =>
            {
                SetMaterial(myElement);
                SetUpEffects();
                MyBase.SpawnEnd();
            };
        }
        else
        {
            SetUpEffects();
            MyBase.SpawnEnd();
        }

        if (HpBar != null)
        {
            HpBar.gameObject.SetActive(false);
        }
    }

    protected override void MakeTowerInvisible(float time)
    {
        // Kill(false) stops the spawn fade without completing it, so its onComplete never runs and
        // effects are not switched back on while in stealth.
        spawnTweener.Kill(false);
        DisableEffects();

        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Object.Instantiate(StealthMaterial);
        }

        TweenInvisible(true, time);
    }

    public override void SetVisible(bool visible)
    {
        if (visible)
        {
            SetMaterial(myElement);
        }
        else
        {
            SetMaterial(StealthMaterial);
        }
    }
    protected override void UnSubscribe()
    {
        base.UnSubscribe();
        (MyBase as OrbitalPlatformBase).TargetsPickedEvent -= OnTargetsPicked;
    }
}
