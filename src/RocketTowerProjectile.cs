/*
 * Drives a rocket that flies straight for a set time, then steers toward its target's attack
 * point. When it gets close, or when the target starts dying, it dives to a random navmesh point
 * near the target and explodes there. Init resets state, picks the element's bullet and explosion
 * objects, subscribes to the target's DieStartEvent and starts the loop sound, and Update then
 * moves the rocket each frame while isStart is true. GoToGround stops that movement, unsubscribes
 * and hands the rocket to a DOTween move whose completion calls Explode. The explosion coroutine
 * calls HitTarget, stops the loop sound, shows the explosion for one second and then sets isFree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class RocketTowerProjectile : MonoBehaviour
{
    /// <summary>
    /// Raised once when the explosion starts; SetAction replaces every current handler with a
    /// single one.
    /// </summary>
    public event Action HitTarget;
    /// <summary>
    /// Seconds after Init during which the rocket keeps its start heading before it begins homing.
    /// </summary>
    [SerializeField]
    float timeToFlyForward;
    [SerializeField]
    float speed;
    /// <summary>
    /// Within this distance of the attack point, homing ends and GoToGround runs; Update compares
    /// it squared.
    /// </summary>
    [SerializeField]
    float distanceToStopAim;
    /// <summary>
    /// Radius of the random circle around the target's GlobalPosition where the rocket lands.
    /// </summary>
    [SerializeField]
    float distanceToScatter;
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

    
    public bool isStart;
    public bool isToTarget;

    ITarget myTarget;
    float startTime;
    /// <summary>
    /// When false, the bullet and explosion objects stay inactive, so the rocket still flies and
    /// hits but shows nothing.
    /// </summary>
    private bool lightVersion = true;

    GameObject bullet;
    GameObject explosion;

    public bool isFree;
    /// <summary>
    /// True only while the KillBuyRocket preference is still 0; a kill by this rocket then stores
    /// 1.
    /// </summary>
    bool needCheckAchivement;

    /// <summary>
    /// While true, Explode returns at once, so there is no hit callback and no explosion.
    /// </summary>
    public bool isHold;

    /// <summary>
    /// Turn rate used by LookAt; a larger value turns faster.
    /// </summary>
    public float damping = 6;

    /// <summary>
    /// The running ground move, killed before a new one starts so two tweens never drive the same
    /// transform.
    /// </summary>
    Tweener lookTweener;

    public void Init(ITarget target, ElementType element, Transform startPosition, bool isLight = true)
    {
        lightVersion = isLight;
        needCheckAchivement = PlayerPrefs.GetInt(PlayGamesScript.KillBuyRocket, 0) == 0;
        isFree = false;
        isStart = false;
        isToTarget = false;
        // Stops a ground move left over from an earlier flight of this object.
        if (lookTweener != null)
        {
            lookTweener.Kill();
        }
        transform.rotation = startPosition.rotation;
        transform.position = startPosition.position;
        myTarget = target;
        // Removed in GoToGround; each Init adds one more subscription.
        myTarget.DieStartEvent += OnTargetDie;
        // An element not listed here keeps the objects from the previous Init, or null on first
        // use.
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
        bullet.SetActive(lightVersion);
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "rocket_loop2", 0.1f, true, MessengerMode.DONT_REQUIRE_LISTENER);
        isStart = true;
        // Reference time for the timeToFlyForward check in Update.
        startTime = Time.time;
    }

    internal void SetAction(System.Action v)
    {
        HitTarget = v;
    }

    void Explode()
    {
        // Coroutines cannot start on an inactive object, so an inactive rocket skips the whole
        // explosion.
        if (!this.gameObject.activeInHierarchy) return;
        if(!isHold)
        StartCoroutine(ExplodeCrortine());
    }

    IEnumerator ExplodeCrortine()
    {
        if (HitTarget != null)
        {
            HitTarget();
        }
        // HP is read after HitTarget, so damage dealt by that handler counts toward the kill
        // check.
        if (needCheckAchivement && myTarget.HP <= 0)
        {
            PlayerPrefs.SetInt(PlayGamesScript.KillBuyRocket, 1);
        }
        Messenger<string, float>.Broadcast("Play_sound", "rocket_impact3", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<string, float, bool>.Broadcast("PlayLoopSound", "rocket_loop2", 0.1f, false, MessengerMode.DONT_REQUIRE_LISTENER);
        explosion.SetActive(lightVersion);
        bullet.SetActive(false);
        
        // The explosion stays visible for one second before the object is marked free.
        yield return new WaitForSeconds(1);
        explosion.SetActive(false);
        isFree = true;
        lookTweener = null;
    }

    void OnTargetDie(ITarget target)
    {
        GoToGround();
    }

    void GoToGround()
    {
        // With no target or attack point there is nowhere to land, so this component is destroyed
        // instead.
        if(myTarget == null || myTarget.AttackPoint == null)
        {
            if(transform != null)
                Destroy(this);
            return;
        }
        // Unsubscribing first stops a later die event from starting a second dive mid-flight.
        myTarget.DieStartEvent -= OnTargetDie;

        if (transform == null) return;
        // From here on the tween alone moves the rocket, because Update no longer steers or
        // translates it.
        isStart = false;
        NavMeshHit hit;
        // Example: distanceToScatter 2 gives an offset of up to 2 units in x and z, and
        // SamplePosition then looks within 3 units of that point.
        Vector2 a = UnityEngine.Random.insideUnitCircle * distanceToScatter;
        // If no navmesh point is found, the rocket explodes where it is.
        if (!NavMesh.SamplePosition(new Vector3(a.x, 0, a.y) + myTarget.GlobalPosition, out hit, 3f, 1))
        {
            Explode();
            return;
        }
        if (lookTweener != null)
            lookTweener.Kill();
        transform.LookAt(hit.position);
        // The goal is the ground point raised by the attack point's height above GlobalPosition;
        // SetSpeedBased makes 10 a speed in units per second, not a duration.
        lookTweener = transform.DOMove(hit.position + myTarget.AttackPoint.position - myTarget.GlobalPosition, 10).SetSpeedBased();
        lookTweener.onComplete = Explode;
    }

    private void Update()
    {
        if (isStart)
        {
            // Once set, isToTarget stays true until the next Init.
            if (Time.time - startTime > timeToFlyForward) isToTarget = true;
            if (isToTarget)
            {
                LookAt(myTarget.AttackPoint.position);
                // Comparing squared values avoids a square root; for example, a distanceToStopAim
                // of 0.5 triggers once the squared distance is under 0.25.
                if ((transform.position - myTarget.AttackPoint.position).sqrMagnitude < distanceToStopAim * distanceToStopAim)//попадание в цель
                {
                    GoToGround();
                }
            }
            // Moves along the rocket's own world-space forward at speed units per second.
            transform.Translate(transform.TransformDirection(Vector3.forward) * speed * Time.deltaTime, Space.World);
        }
    }

    void LookAt(Vector3 pointToLook)
    {
        // deltaTime times damping is the Slerp fraction; for example, damping 6 at 60 fps closes
        // about a tenth of the remaining angle each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(pointToLook - transform.position), Time.deltaTime * damping);
    }
}
