/*
 * Handles only the drones tower's spawn fade-in and stealth. OnAttackEvent is empty, so no shot
 * visuals run here. On spawn the tower fades in, then applies the element material, sets up
 * effects and reports SpawnEnd.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class DronesTowerVisual : TowerVisual
{
    public GameObject NonProjectile;
    public GameObject FireProjectile;
    public GameObject EarthProjectile;
    public GameObject AirProjectile;
    public GameObject WaterProjectile;


    public GameObject NonMuzzleFlash;
    public GameObject FireMuzzleFlash;
    public GameObject EarthMuzzleFlash;
    public GameObject AirMuzzleFlash;
    public GameObject WaterMuzzleFlash;


    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
    }
    protected override void OnSpawnStartEvent()
    {
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Instantiate(StealthMaterial);
        }

        TweenInvisible(false, SpawnTime);

        // With no tweener, the same three steps run at once.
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
            SetMaterial(myElement);
            SetUpEffects();
            MyBase.SpawnEnd();
        }

        // The HP bar stays hidden through spawn.
        if (HpBar != null)
        {
            HpBar.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Maps an element to its projectile prefab; any value outside the listed cases falls back to
    /// NonProjectile.
    /// </summary>
    GameObject GetProjectile(ElementType type)
    {
        switch (type)
        {

            case ElementType.Air:           return AirProjectile;
            case ElementType.Fire:          return FireProjectile;
            case ElementType.Earth:         return EarthProjectile;
            case ElementType.Water:         return WaterProjectile;
            case ElementType.None:          return NonProjectile;
            default:                        return NonProjectile;
        }
    }
    protected override void MakeTowerInvisible(float time)
    {
        // Kill(false) ends the spawn fade without completing it, so its onComplete does not switch
        // effects back on.
        spawnTweener.Kill(false);
        DisableEffects();

        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Instantiate(StealthMaterial);
        }
        TweenInvisible(true, time);
    }

    public override void SetVisible(bool visible)
    {
        if (visible)
        {
            // When visible, the tower uses the None element material, whatever myElement is.
            SetMaterial(ElementType.None);
        }
        else
        {
            SetMaterial(StealthMaterial);
        }
    }
}
