/*
 * Fires a single rocket down from above a target after a delay. If the target has died meanwhile,
 * it still fires at the targeting circle's position, but only when the attacker has area damage.
 */
using System.Collections;
using UnityEngine;

public class RocketOrbitalPlatformTowerVisual : DiscreteOrbitalPlatformTowerVisual
{
    /// <summary>
    /// In both branches the projectile spawns Height units above its aim point and faces straight
    /// down. Its callback hides the circle and line, plays the impact and applies damage with
    /// DamagePercent.
    /// </summary>
    protected override IEnumerator ShootAfterDelay(float delay, ITarget target, TowerType type, int AddID, float DamagePercent, TargetingLine line, TargetingCircle circle)
    {
        yield return new WaitForSeconds(delay);
        // A live target is struck directly, and its attack point is followed as the projectile's
        // destination.
        if (target.HP > 0 && target.GameobjectIsAlive)
        {
            Messenger<string,float>.Broadcast("Play_sound", "plane_red_explo", 0.1f);
            EffectsVisualManager.Link.ShootProjectile(target.AttackPoint.position + Vector3.up * Height,
                Quaternion.LookRotation(Vector3.down, Vector3.forward), target.AttackPoint, Speed, () =>
                {
                    circle.Disable();
                    circle.gameObject.SetActive(false);
                    line.gameObject.SetActive(false);
                    EffectsVisualManager.Link.SetImpact(target.AttackPoint.position, Quaternion.identity, type,
                        myElement,AddID);
                    attacker.SimpleAttack(target, 0, DamagePercent, Vector3.zero);
                }, type, myElement, AddID);
        }
        else if (attacker.AOERange > 0)
        {
            // In this fallback the circle's transform is the destination.
            Messenger<string,float>.Broadcast("Play_sound", "plane_red_explo", 0.1f);
            EffectsVisualManager.Link.ShootProjectile(circle.transform.position + Vector3.up * Height,
                Quaternion.LookRotation(Vector3.down, Vector3.forward), circle.transform, Speed, () =>
                {
                    EffectsVisualManager.Link.SetImpact(circle.transform.position, Quaternion.identity, type,
                        myElement,AddID);
                    // A null target with the circle's position lets the attacker resolve an area
                    // hit at that spot.
                    attacker.SimpleAttack(null, 0, DamagePercent,circle.transform.position);
                    circle.Disable();
                    circle.gameObject.SetActive(false);
                    line.gameObject.SetActive(false);
                }, type, myElement, AddID);
        }
        
    }
}
