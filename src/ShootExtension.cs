/*
 * Coroutine extensions that fly a Projectile at constant speed toward a moving transform or a
 * fixed point. Each frame the projectile turns to face the goal and steps toward it. Once the goal
 * is closer than one step, the projectile snaps onto it, onComplete runs and the projectile is
 * deactivated.
 */
using System.Collections;
using UnityEngine;

public static class ShootExtension
{
    public static IEnumerator DoShoot(this Projectile objectToShoot, Transform target, float speed, System.Action onComplete)
    {
        while (true)
        {
            // The target's position is read again each frame, so the projectile follows a moving
            // target.
            var posDiff = target.position - objectToShoot.transform.position;
            // The arrival test checks whether the distance is under one frame's step: at speed 10
            // with deltaTime 0.02 the step is 0.2, so arrival needs a squared distance under 0.04.
            // This prevents overshoot.
            if (posDiff.sqrMagnitude < speed * speed * Time.deltaTime * Time.deltaTime)
            {
                objectToShoot.transform.position = target.position;
                // onComplete runs before Activate(false), while the projectile is still at the hit
                // point; a null callback would throw here.
                onComplete();
                break;
            }

            objectToShoot.transform.LookAt(target);
            objectToShoot.transform.position += posDiff.normalized * speed * Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        objectToShoot.Activate(false);
        yield return null;
    }

    /// <summary>
    /// Same loop for a fixed point, which is captured once when the coroutine starts.
    /// </summary>
    public static IEnumerator DoShoot(this Projectile objectToShoot, Vector3 position, float speed, System.Action onComplete)
    {
        while (true)
        {
            var posDiff = position - objectToShoot.transform.position;
            if (posDiff.sqrMagnitude < speed * speed * Time.deltaTime * Time.deltaTime)
            {
                objectToShoot.transform.position = position;
                onComplete();
                break;
            }

            objectToShoot.transform.LookAt(position);
            objectToShoot.transform.position += posDiff.normalized * speed * Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        objectToShoot.Activate(false);
        yield return null;
    }
}
