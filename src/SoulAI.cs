/*
 * A soul pickup that waits at its spot until its watcher reports a non-tower unit with room for
 * another soul. It then attaches to that unit's attack point and follows it in every Update,
 * offset by FollowHeight and, when the carrier can hold several souls, by a position on a circle.
 * If the carrier starts dying while it still holds souls, DropSoul plays a DOTween sequence that
 * raises the bulb, shows the explosion, waits, then broadcasts soul_die and destroys the object. A
 * non-null unitTransform means the soul is being carried, and a non-null ascendTweener means a
 * drop has already started. In debug builds with an AIBalancer present, the soul records the
 * farthest any carrier took it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SoulAI : MonoBehaviour
{
    /// <summary>
    /// Debug-build data: the wave and spawn id of the carrier that moved this soul farthest, and
    /// that distance along the path.
    /// </summary>
    public short MainCulpritWave;
    public short MainCulpritSpawnId;
    public float DistanceCarried;
    public Vector3 pickUpPos;

    [SerializeField] protected Animator animator;
    [SerializeField] protected BoxCollider BoxCollider;
    [SerializeField] protected Watcher watcher;

    public Vector3 FollowHeight;

    public float DeltaRadius;
    public Vector3 tmpDelta;

    public GameObject Bulb;
    public GameObject Portal;
    public GameObject Explosion;

    Transform unitTransform;
    Sequence ascendTweener;

    System.Collections.IEnumerator enumerator;

    private const string MOVE = "move";
    private const string STAY = "stay";

    [SerializeField] protected float dropTime;

    protected virtual void Awake()
    {
        watcher.UnitsUpdated += UnitsUpdated;
    }
    protected virtual void OnDestroy()
    {
        watcher.UnitsUpdated -= UnitsUpdated;
    }

    /// <summary>
    /// Takes the first qualifying unit and stops the loop. While the soul is already carried
    /// (unitTransform set), no unit is taken.
    /// </summary>
    protected virtual void UnitsUpdated(Watcher watch)
    {
        foreach (var item in watch.units)
        {
            UnitBase unit = item as UnitBase;

            if (unit != null)
            {
                if (unit.MyObjectType != ObjectType.TOWER)
                {
                    if (!unit.HaveMaxSoul)
                    {
                        if (unitTransform == null)
                        {
                            TakeSoul(unit);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pickup needs a non-null unit with room for another soul and a target with an AttackPoint;
    /// any other input starts the drop sequence instead.
    /// </summary>
    public virtual void TakeSoul(UnitBase unit)
    {
        if (unit != null && !unit.HaveMaxSoul && unit.myTarget != null && unit.myTarget.AttackPoint != null)
        {
            Messenger<UnitBase, SoulAI>.Broadcast("SoulTaken", unit, this, MessengerMode.DONT_REQUIRE_LISTENER);
            // A soul never dropped yet still stands at the core.
            if (ascendTweener == null)
                Messenger.Broadcast("SoulTakenFromCore", MessengerMode.DONT_REQUIRE_LISTENER);

            Portal.SetActive(false);
            if (Explosion != null)
            {
                Explosion.SetActive(false);
            }

            Bulb.SetActive(true);

            // Killing the running drop sequence keeps its completion callbacks, including Recall,
            // from firing after the soul has been picked up again.
            if (ascendTweener != null)
            {
                ascendTweener.Kill();
            }

            BoxCollider.enabled = false;
            // This subscription is removed again in DieStart.
            unit.DieStartEvent += DieStart;
            unit.AddSoul(this);

            // A carrier that becomes full is switched to exit movement.
            if (unit.HaveMaxSoul)
            {
                unit.IsExitMove = true;
            }

            Bulb.transform.localPosition = Vector3.zero;
            unitTransform = unit.myTarget.AttackPoint;

            if (unit.maxSoul > 1)
            {
                float degrees;
                float delta = 0;
                // Spreads every carried soul evenly around the carrier using integer degrees. For
                // example, 3 souls get 120 each, placing them at 0, 120 and 240 degrees,
                // DeltaRadius from the carrier. With 7 souls the step is 51.
                degrees = 360 / (unit.soulsAi.Count);
                foreach (var item in unit.soulsAi)
                {
                    item.tmpDelta = Quaternion.Euler(0, delta, 0) * Vector3.right * DeltaRadius;
                    delta += degrees;
                }
            }
            else
            {
                tmpDelta = Vector3.zero;
            }

            animator.SetTrigger(MOVE);

            if (Debug.isDebugBuild)
            {
                if (AIBalancer.Link != null)
                {
                    if (unit.IsExitMove)
                    {
                        foreach (var item in unit.soulsAi)
                        {
                            item.pickUpPos = unit.transform.position;
                        }
                    }
                }
            }
        }
        else
        {
            DropSoul();
        }
    }

    /// <summary>
    /// The bulb rises 3.7 local units over dropTime. On arrival the explosion is shown and the
    /// bulb, collider and portal are hidden. The sequence then waits 0.4 s, shows the bulb again
    /// and calls Recall. The collider stays enabled only during the rise.
    /// </summary>
    protected virtual void DropSoul()
    {
        unitTransform = null;

        ascendTweener = DOTween.Sequence();
        Portal.SetActive(true);
        animator.SetTrigger(STAY);
        BoxCollider.enabled = true;
        Bulb.transform.localPosition = Vector3.zero;

        ascendTweener.Append(Bulb.transform.DOLocalMove(new Vector3(0f, 3.7f, 0f), dropTime)
            .OnComplete(() =>
            {
                if (Explosion != null)
                {
                    Explosion.SetActive(true);
                }
                Bulb.SetActive(false);
                BoxCollider.enabled = false;
                Portal.SetActive(false);
            }).Pause());

        ascendTweener.AppendInterval(0.4f);

        ascendTweener.OnComplete(() =>
        {
            Bulb.SetActive(true);
        });

        // OnComplete replaces the sequence's onComplete callback, so Recall must be added after it
        // with += for both to run.
        ascendTweener.onComplete += Recall;
        ascendTweener.Play();
    }

    /// <summary>
    /// While carried, the soul snaps to the carrier's attack point each frame.
    /// </summary>
    public virtual void Update()
    {
        if (unitTransform != null)
        {
            transform.position = unitTransform.position + FollowHeight + tmpDelta;
        }
    }

    /// <summary>
    /// Unsubscribes from the dying unit and detaches. If the unit still holds souls, the soul
    /// drops; otherwise it is destroyed at once. Any exception is logged and not rethrown.
    /// </summary>
    protected virtual void DieStart(IBaseControl control)
    {
        try
        {


            UnitBase unit = control as UnitBase;
            if (unit != null)
            {
                control.DieStartEvent -= DieStart;
                unitTransform = null;
                if (unit.HaveSoul)
                {
                    if (Debug.isDebugBuild)
                    {
                        if (AIBalancer.Link != null)
                        {
                            if (unit.IsExitMove)
                            {
                                // The path distance from the pickup point to where the carrier
                                // died. Only a new maximum replaces the stored distance, wave and
                                // spawn id.
                                float curDist = unit.GetComponent<Movement>().Path.GetDistance(pickUpPos, unit.transform.position, true, true);

                                if (curDist > DistanceCarried)
                                {
                                    DistanceCarried = curDist;
                                    MainCulpritWave = unit.GetComponent<UnitDataGatherer>().WaveNum;
                                    MainCulpritSpawnId = unit.GetComponent<UnitDataGatherer>().SpawnId;
                                }
                            }
                        }
                    }

                    DropSoul();
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception " + e.ToString());
        }
    }
    protected virtual void EnebleCollider()
    {
        BoxCollider.enabled = false;
    }

    /// <summary>
    /// Broadcasts soul_die before destroying the object; no listener is required.
    /// </summary>
    protected virtual void Recall()
    {
        Messenger.Broadcast("soul_die", MessengerMode.DONT_REQUIRE_LISTENER);

        Destroy(gameObject);
    }
}
