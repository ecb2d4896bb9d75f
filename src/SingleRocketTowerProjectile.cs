/*
 * A rocket that steers toward its target's attack point from launch and explodes on arrival. If
 * the target starts dying first, it dives to a random navmesh point near the target instead. Init
 * picks the element's bullet and explosion objects, ShootTarget places and launches the rocket,
 * and Update steers and moves it. The explosion coroutine calls hitAction, plays the impact sound,
 * hides the explosion after one second and sets isFree one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class SingleRocketTowerProjectile : MonoBehaviour
{
    [SerializeField]
    float speed;
    [SerializeField]
    float distanceToScatter;
    [SerializeField]
    float distanceToStopAim;
    [SerializeField]
    GameObject noneBullet;
    [SerializeField]
    GameObject airBullet;
    [SerializeField]
    GameObject fireBullet;
    [SerializeField]
    GameObject waterBullet;
    [SerializeField]
    GameObject earthBullet;
    [SerializeField]
    GameObject noneExp;
    [SerializeField]
    GameObject airExp;
    [SerializeField]
    GameObject fireExp;
    [SerializeField]
    GameObject waterExp;
    [SerializeField]
    GameObject earthExp;

    bool isMove;

    GameObject bullet;
    GameObject explosion;

    /// <summary>
    /// Starts true; ShootTarget clears it and the explosion coroutine sets it again.
    /// </summary>
    public bool isFree = true;

    Action hitAction;

    ITarget myTarget;

    Tweener lookTweener;

    /// <summary>
    /// Init must run first, since bullet is null until an element has been chosen.
    /// </summary>
    public void ShootTarget(ITarget target, Transform startPosition, Action hitAction)
    {
        // Stops a ground move left over from an earlier flight.
        if (lookTweener != null)
            lookTweener.Kill();
        isFree = false;
        this.hitAction = hitAction;
        bullet.SetActive(true);
        transform.rotation = startPosition.rotation;
        transform.position = startPosition.position;
        myTarget = target;
        // Removed either on arrival in Update or in GoToGround.
        myTarget.DieStartEvent += OnTargetDie;
        isMove = true;
    }

    public void Init(ElementType element)
    {
        switch (element)
        {
            case ElementType.None:
                explosion = noneExp;
                bullet = noneBullet; break;
            case ElementType.Air:
                explosion = airExp;
                bullet = airBullet; break;
            case ElementType.Fire:
                explosion = fireExp;
                bullet = fireBullet; break;
            case ElementType.Water:
                explosion = waterExp;
                bullet = waterBullet; break;
            case ElementType.Earth:
                explosion = earthExp;
                bullet = earthBullet; break;
        }
    }

    private void Update()
    {
        if (isMove)
        {
            // Fixed turn factor of 12; at 60 fps this closes about a fifth of the remaining angle
            // each frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(myTarget.AttackPoint.position - transform.position), Time.deltaTime * 12);
            // Arrival explodes in place, without the ground dive used when the target dies.
            if ((transform.position - myTarget.AttackPoint.position).sqrMagnitude < distanceToStopAim * distanceToStopAim)//попадание в цель
            {
                isMove = false;
                myTarget.DieStartEvent -= OnTargetDie;
                Explode();
            }
            // Still runs in the frame that detects the hit, so the rocket moves one last step.
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
    }

    void Explode()
    {
        StartCoroutine(ExplodeCrortine());
    }

    IEnumerator ExplodeCrortine()
    {
        if (hitAction != null)
        {
            hitAction();
        }
        Messenger<string, float>.Broadcast("Play_sound", "rocket_impact3", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "rocket_loop2", 0.1f, false, MessengerMode.DONT_REQUIRE_LISTENER);
        explosion.SetActive(true);
        bullet.SetActive(false);
        yield return new WaitForSeconds(1);
        explosion.SetActive(false);
        // Waits one more frame so isFree is set only after the explosion has been hidden.
        yield return new WaitForEndOfFrame();
        isFree = true;
        lookTweener = null;
    }

    void OnTargetDie(ITarget target)
    {
        // Stops Update's movement before the tween takes over.
        isMove = false;
        GoToGround();
    }

    void GoToGround()
    {
        myTarget.DieStartEvent -= OnTargetDie;

        NavMeshHit hit;
        // Example: distanceToScatter 2 picks a landing point up to 2 units from the target in x
        // and z.
        Vector2 a = UnityEngine.Random.insideUnitCircle * distanceToScatter;
        // If no navmesh point lies within 3 units, the rocket explodes where it is.
        if (!NavMesh.SamplePosition(new Vector3(a.x, 0, a.y) + myTarget.GlobalPosition, out hit, 3f, 1))
        {
            Explode();
            return;
        }
        if (lookTweener != null)
            lookTweener.Kill();
        transform.LookAt(hit.position);
        // Speed-based, so 10 is units per second; the goal keeps the attack point's height above
        // GlobalPosition.
        lookTweener = transform.DOMove(hit.position + myTarget.AttackPoint.position - myTarget.GlobalPosition, 10).SetSpeedBased();
        lookTweener.onComplete = Explode;
    }
}
