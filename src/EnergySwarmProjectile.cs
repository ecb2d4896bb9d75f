/*
 * Pooled particle projectile that homes on a target's attack point, calls a hit callback on
 * arrival and then returns itself to the pool. Init claims it and subscribes to the target's death
 * event. Update steers it and narrows the particle shape as it closes in. Either arrival or the
 * target dying unsubscribes, stops movement and deactivates it.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnergySwarmProjectile : MonoBehaviour
{
    /// <summary>
    /// Pool flag: Init clears it, and the deactivation coroutine sets it again once the object is
    /// hidden.
    /// </summary>
    public bool isFree = true;
    [SerializeField] private float speed;
    [SerializeField] private ParticleSystem myPs;


    private bool isMove;
    private ITarget myTarget;
    private Action hitAction;

    private const float distanceToStopAim = 0.5f;

    private ParticleSystem.ShapeModule noise;

    private float startMagnitude;
    private float magnitude;

    private void Awake()
    {
        noise = myPs.shape;
    }

    public void SetColor(ElementType element)
    {
        myPs.startColor = MyAssetStaticManager.GetEmmisionTowerColor(element);
    }

    public void Init(ITarget target, Transform startPosition, Action hitAction)
    {
        isFree = false;
        this.myTarget = target;
        this.hitAction = hitAction;
        transform.position = startPosition.position;
        myTarget.DieStartEvent += OnTargetDie;
        gameObject.SetActive(true);
        // Squared start distance, the baseline that Update divides by to scale the particle
        // radius.
        startMagnitude = (transform.position - myTarget.AttackPoint.position).sqrMagnitude;
        isMove = true;
    }

    private void OnTargetDie(ITarget target)
    {
        myTarget.DieStartEvent -= OnTargetDie;
        // Unsubscribing first keeps a later death event from triggering a second deactivation.
        StartCoroutine(DeactivateCorotine((target != null)));
    }

    private IEnumerator DeactivateCorotine(bool targetDie)
    {
        isMove = false;
      
        yield return myPs.main.startLifetime;

        gameObject.SetActive(false);
        isFree = true;
    }

    private void Update()
    {
        if (isMove)
        {
            transform.Translate((Vector3.Normalize(myTarget.AttackPoint.position - transform.position) * speed) * Time.deltaTime);
            magnitude = (transform.position - myTarget.AttackPoint.position).sqrMagnitude;
            // The radius falls from about 1 toward 0 on approach: with a start of 16 and a current
            // value of 4 (squared distances), the radius is 0.25.
            noise.radius = magnitude / startMagnitude;

            // Both sides are squared, so the threshold is 0.25, which means within 0.5 units of
            // the attack point.
            if (magnitude < distanceToStopAim * distanceToStopAim)
            {
                hitAction?.Invoke();
                OnTargetDie(null);
            }
        }
    }
}
