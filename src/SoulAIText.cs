/*
 * A soul pickup that attaches to the first non-tower unit the watcher reports as still able to
 * take a soul. It follows that unit's attack point every frame. When the carrier starts dying, it
 * either drops back as a bulb showing a credits line or is destroyed. TakeSoul subscribes DieStart
 * to the carrier, so the carrier's death drives DropSoul, whose tween sequence ends in Recall.
 * unitTransform is the shared state: non-null means the soul is carried.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SoulAIText : SoulAI
{
    private const string MOVE = "move";
    private const string STAY = "stay";
    public GameObject Soul;
	[SerializeField]
	private TextMesh text;

    private Transform unitTransform;
    private Sequence ascendTweener;
	private IEnumerator enumerator;

    protected override void Awake()
    {
        watcher.UnitsUpdated += UnitsUpdated;
    }

    protected override void OnDestroy()
    {
        watcher.UnitsUpdated -= UnitsUpdated;
    }

    protected override void UnitsUpdated(Watcher watch)
    {
        foreach (var unit in watch.units)
        {
            UnitBase unitBase = unit as UnitBase;
            // The unitTransform == null check stops a carried soul from jumping to a second unit,
            // and break limits it to one unit per update.
            if (unitBase != null && unitBase.MyObjectType != ObjectType.TOWER && !unitBase.HaveMaxSoul && unitTransform == null)
            {
                TakeSoul(unitBase);
                break;
            }
        }
    }

    public override void TakeSoul(UnitBase unit)
    {
        if (unit != null && !unit.HaveMaxSoul)
        {
            Messenger<UnitBase, SoulAI>.Broadcast("SoulTaken", unit, this, MessengerMode.DONT_REQUIRE_LISTENER);
            
            Portal.SetActive(false);
            if (Explosion != null)
            {
                Explosion.SetActive(false);
            }
            Bulb.SetActive(false);
            Soul.SetActive(true);

			// Stops any running drop sequence so its completion callbacks, the explosion and
			// Recall, cannot fire while the soul is carried again.
			ascendTweener.Kill();
            BoxCollider.enabled = false;

            // This subscription is what later makes the carrier's death reach DieStart, which
            // removes it again.
            unit.DieStartEvent += DieStart;
            unit.AddSoul(this);
            if (unit.HaveMaxSoul)
            {
                unit.IsExitMove = true;
            }
            Bulb.transform.localPosition = Vector3.zero;

            // Update reads this every frame, so the soul tracks the attack point rather than the
            // unit root.
            unitTransform = unit.myTarget.AttackPoint;

            if (unit.maxSoul > 1)
            {
                // Spreads every soul on the unit evenly around it on the horizontal plane, each
                // DeltaRadius from the centre. With 3 souls the angle is 120, giving offsets at 0,
                // 120 and 240 degrees. The division is integer, so 7 souls give 51.
                float angle = 360 / unit.soulsAi.Count;
                float alpha = 0;
                Quaternion rot;
                foreach (var soulAi in unit.soulsAi)
                {
                    rot = Quaternion.Euler(0,alpha,0);
                    soulAi.tmpDelta = rot * Vector3.right * DeltaRadius;
                    alpha += angle;
                }
            }
            else
            {
                tmpDelta = Vector3.zero;
            }

            animator.SetTrigger(MOVE);
            // In debug builds with a balancer present, this records the pickup position on each
            // carried soul so DieStart can measure how far it was carried.
            if (Debug.isDebugBuild && AIBalancer.Link != null)
            {
                if (unit.IsExitMove)
                {
                    foreach(var soulAi in unit.soulsAi)
                    {
                        soulAi.pickUpPos = unit.transform.position;
                    }
                }
            }
        }
    }

    public override void Update()
    {
        if (unitTransform != null)
        {
            // FollowHeight lifts the soul above the point, and tmpDelta adds its ring offset.
            transform.position = unitTransform.position + FollowHeight + tmpDelta;
        }
    }

    protected override void DropSoul()
    {
        Bulb.SetActive(true);
		text.text = CreditsCreatorScript.Link != null ? CreditsCreatorScript.Link.GetCredit() : string.Empty;
		// Literal backslash-n sequences in the credit text become real line breaks in the
		// TextMesh.
		if (text.text.Contains ("\\n"))
		{
			text.text = text.text.Replace ("\\n", "\n");
		}
        Soul.SetActive(false);
        unitTransform = null;

        // The sequence raises the bulb 3.7 units over dropTime with the collider enabled. On
        // arrival it shows the explosion and soul, hides the bulb and portal, and disables the
        // collider. It then pauses 0.4 s, shows the bulb again and calls Recall.
        ascendTweener = DOTween.Sequence();
        
        Portal.SetActive(true);
        animator.SetTrigger(STAY);

        BoxCollider.enabled = true;
        Bulb.transform.localPosition = Vector3.zero;
        ascendTweener.Append(Bulb.transform.DOLocalMove(new Vector3(0.0f, 3.7f), dropTime).OnComplete(delegate()
        {
            if (Explosion != null)
            {
                Explosion.SetActive(true);
            }
            Bulb.SetActive(false);

            Soul.SetActive(true);
            BoxCollider.enabled = false;
            Portal.SetActive(false);
        }).Pause());
		ascendTweener.AppendInterval(0.4f);
        ascendTweener.OnComplete(delegate()
        {
            Bulb.SetActive(true);
        });

        // Recall is added to the same completion delegate, so it runs after the bulb is shown
        // again.
        ascendTweener.onComplete += Recall;

        ascendTweener.Play();
    }

    protected override void DieStart(IBaseControl control)
    {
        try
        {
            UnitBase unit = control as UnitBase;
            if (unit != null)
            {
                control.DieStartEvent -= DieStart;
                unitTransform = null;
                // A carrier that still holds souls drops this one; otherwise the soul object is
                // destroyed.
                if (unit.HaveSoul)
                {
                    if (Debug.isDebugBuild && AIBalancer.Link != null)
                    {
                        if (unit.IsExitMove)
                        {
                            // Keeps only the largest path distance from pickup to death position,
                            // together with that unit's wave and spawn id.
                            var distance = unit.GetComponent<Movement>().Path.GetDistance(pickUpPos, unit.transform.position, true, true);
                            if (distance > DistanceCarried)
                            {
                                DistanceCarried = distance;
                                MainCulpritWave = unit.GetComponent<UnitDataGatherer>().WaveNum;
                                MainCulpritSpawnId = unit.GetComponent<UnitDataGatherer>().SpawnId;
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
        catch (System.Exception ex)
        {
            // Exceptions are logged and not rethrown, so the death event continues for other
            // subscribers.
            Debug.LogError("Exception " + ex);
        }
    }

    protected override void EnebleCollider()
    {
        BoxCollider.enabled = false;
    }

    protected override void Recall()
    {
        // Announces the loss before destroying the object; no listener is required.
        Messenger.Broadcast("soul_die", MessengerMode.DONT_REQUIRE_LISTENER);
        Destroy(gameObject);
    }
}
