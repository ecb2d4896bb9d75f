/*
 * Fires a staggered volley of drop-shots at several targets in one attack, choosing a blaster
 * variant for each target from its damage multiplier. OnTargetsPicked spreads the shots over part
 * of the attack delay and starts one ShowTargeting coroutine per target. ShootAfterDelay then
 * drops a projectile from Height above the aim point and applies the hit when it lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlasterOrbitalPlatformTowerVisual : DiscreteOrbitalPlatformTowerVisual {

    protected override void OnTargetsPicked(List<ITarget> targets, List<float> Damages) {
        var dist = 0f;
        if (targets.Count > 1) {
            // Spreads the shots over 24% of the attack delay. For example, AttackDelay 1 and 3
            // targets give dist 0.12, so the shots start at 0, 0.12 and 0.24 seconds. With a
            // single target dist stays 0, which also avoids dividing by zero.
            dist = attacker.AttackDelay * 0.24f / (targets.Count - 1 );
        }
        var blaster = 0;
        for(int i = 0; i < targets.Count;i++) {
            blaster = PickBlasterByDamage(Damages[i]);
            StartCoroutine(ShowTargeting(targets[i], i * dist, ProjectilesType, blaster, Damages[i]));
        }
    }

    /// <summary>
    /// Maps the damage multiplier to a blaster variant: below 1 gives 1, exactly 1 gives 0, above 1
    /// gives 2. NaN fails every comparison and falls through to 0.
    /// </summary>
    private int PickBlasterByDamage(float v) {
        if (v < 1f) { 
            return 1;
        }
        if (v == 1f) {
            return 0;
        }
        if (v > 1f) {
            return 2;
        }
        return 0;

    }

    protected override IEnumerator ShootAfterDelay(float delay, ITarget target, TowerType type, int AddID, float DamagePercent, TargetingLine line, TargetingCircle circle) {
        yield return new WaitForSeconds(delay);
        // A living target is hit where it stands. If it died during the delay, an AOE attacker
        // still hits the spot marked by the targeting circle. Otherwise no projectile is fired.
        if (target.HP > 0 && target.GameobjectIsAlive) {
            // The projectile spawns Height units above the aim point and points straight down, so
            // it falls onto it.
            EffectsVisualManager.Link.ShootProjectile(target.AttackPoint.position + Vector3.up * Height, Quaternion.LookRotation(Vector3.down, Vector3.forward), target.AttackPoint, Speed, () =>
            {
                circle.Disable();
                circle.gameObject.SetActive(false);
                line.gameObject.SetActive(false);
                EffectsVisualManager.Link.SetImpact(target.AttackPoint.position, Quaternion.identity, type, myElement, AddID);
                attacker.SimpleAttack(target, 0f, DamagePercent);
            }, type, myElement, AddID);
        }
        else if (attacker.AOERange > 0f) {
            EffectsVisualManager.Link.ShootProjectile(circle.transform.position + Vector3.up * Height, Quaternion.LookRotation(Vector3.down, Vector3.forward), circle.transform, Speed, () =>
            {
                EffectsVisualManager.Link.SetImpact(circle.transform.position, Quaternion.identity, type, myElement, AddID);
                // Passes a null target with the circle's position, so the hit lands on the area
                // rather than on a unit.
                attacker.SimpleAttack(null, 0f, DamagePercent, circle.transform.position);
                circle.Disable();
                circle.gameObject.SetActive(false);
                line.gameObject.SetActive(false);

            }, type, myElement, AddID);
        }
    }
}
