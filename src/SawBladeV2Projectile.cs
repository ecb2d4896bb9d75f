/*
 * Moves a blade straight toward a target's attack point each frame. When it arrives, or when the
 * target starts dying, it plays a particle burst sized by the area of effect and reports the hit.
 * SetBladeActive shows the blade and trail, and Init stores the target and callback and starts the
 * movement. Explode stops the movement, unsubscribes and hides the whole object after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SawBladeV2Projectile : MonoBehaviour
{
    [SerializeField]
    ParticleSystem explosion;
    [SerializeField]
    GameObject blade;
    [SerializeField]
    GameObject trail;
    [SerializeField]
    float speed;
    [SerializeField]
    float distanceToStopAim;
    bool isMove;

    ITarget myTarget;
    /// <summary>
    /// Called with the target on arrival, or with null if the target dies first, plus the blade's
    /// position in both cases.
    /// </summary>
    Action<ITarget, Vector3> hitAction;
    ParticleSystem.MainModule mainModulePs;

    private void Awake()
    {
        // The module is cached once; setting its properties writes straight through to the
        // particle system.
        mainModulePs = explosion.main;
    }

    public void SetBladeActive()
    {
        blade.SetActive(true);
        explosion.gameObject.SetActive(false);
        trail.SetActive(true);
        gameObject.SetActive(true);
    }

    public void Init(ITarget myTarget, float aoe, Action<ITarget,Vector3> hitAction)
    {
        // Grows linearly with aoe: aoe 4 gives a start size of 5.3, and aoe 2 gives 2.65.
        mainModulePs.startSize = 5.3f * aoe / 4f;
        this.myTarget = myTarget;
        this.myTarget.DieStartEvent += OnTargetDie;
        this.hitAction = hitAction;
        isMove = true;
    }

    void OnTargetDie(ITarget target)
    {
        StartCoroutine(Explode());
        if (hitAction == null)
        {
            return;
        }
        hitAction(null,this.transform.position);
    }

    private void Update()
    {
        if (isMove)
        {
            // Steps speed units per second along the current direction to the attack point.
            transform.Translate(Vector3.Normalize(myTarget.AttackPoint.position - transform.position) * speed * Time.deltaTime);
            if ((transform.position - myTarget.AttackPoint.position).sqrMagnitude < distanceToStopAim * distanceToStopAim)//попадание в цель
            {
                // Explode clears isMove at once, so this branch runs only once per flight.
                StartCoroutine(Explode());
                if (hitAction == null)
                {
                    return;
                }
                hitAction(myTarget, this.transform.position);
            }
        }
    }

    IEnumerator Explode()
    {
        isMove = false;
        myTarget.DieStartEvent -= OnTargetDie;
        blade.SetActive(false);
        explosion.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        explosion.gameObject.SetActive(false);
        trail.SetActive(false);
        gameObject.SetActive(false);
    }
}
