/*
 * Drives a unit with two attackers by polling them every frame rather than reacting to events.
 * SetComponent must run first, because it allocates the two-slot attacker array and may create the
 * view relay. OnSpawnEnd then orders the attackers by AttackSpeed and activates that relay.
 * SetTurnedOn gates Update and reports each transition through StateChangedEvent. Each frame, a
 * ready attacker fires at the target FindBestTarget picks, and the second attacker can be held to
 * the first one's last target.
 */
using UnityEngine;
using System;

/// <summary>
/// Basic AI for simple and minimal gameplay and development
/// </summary>
public class DualAttackerAI : MonoBehaviour, IUnitAI
{
    #region LocalVariables
    
    [SerializeField]
    protected ViewRelay myViewRelay;

    
    // If true, update will include AI logic
    bool IsTurnedOn;

    // Possibly will be useful later when this AI is used for more than one unit
    DualAttacker[] myAttackers;
    public int Side { get; private set; }
    public bool Enabled => enabled;
    public bool IsWaitingForAnimationEnd
    {
        get { return false; }
        set { } //Not in use here
    }
    public float RangeOfView
    {
        get { return myViewRelay ? myViewRelay.Range : 0; }
        // A relay is built only for a positive range, and it starts inactive until OnSpawnEnd
        // enables it; with no relay the getter returns 0.
        set {
            if (myViewRelay == null && value > 0)
            {
                // Create a relay
                GameObject vr = new GameObject("ViewRelay");
                // Set the layer to ignore raycast
                vr.layer = 2;
                vr.transform.parent = transform;
                vr.transform.localPosition = Vector3.zero;
                vr.transform.localScale = Vector3.one;
                vr.transform.localRotation = Quaternion.Euler(Vector3.zero);
                vr.SetActive(false);
                myViewRelay = vr.AddComponent<ViewRelay>();
            }
            if (myViewRelay != null)
                myViewRelay.Range = value;
        }    
    }
    #endregion

    #region FSMAI functions

    public event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

    public void Die_Uninit()
    {
        SetTurnedOn(false);
    }

    public void OnSpawnEnd()
    {
        // Swaps so slot 0 holds the attacker with the lower or equal AttackSpeed; equal speeds
        // keep their order.
        if (myAttackers[0].AttackSpeed > myAttackers[1].AttackSpeed)
        {
            var tmp = myAttackers[1];
            myAttackers[1] = myAttackers[0];
            myAttackers[0] = tmp;
        }
        if (myViewRelay != null)
            myViewRelay.gameObject.SetActive(true);
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public void SetTurnedOn(bool turned)
    {
        enabled = turned;
        // The event fires only on a real change, so repeating the current value raises nothing;
        // IsTurnedOn is updated after the event.
        if (!IsTurnedOn && turned)
            StateChangedEvent(AIStatesEnum.TurnedOffState, AIStatesEnum.AttackState);
        else if (IsTurnedOn && !turned)
            StateChangedEvent(AIStatesEnum.AttackState, AIStatesEnum.TurnedOffState);
        IsTurnedOn = turned;
    }

    #endregion

    #region MonoBehaviour functions

    void Update()
    {
        // Don't do anything if turned off
        if (!IsTurnedOn)
            return;
        if (myAttackers[0].ReadyToFire && myAttackers[0].TargetsInRange() != null)
            myAttackers[0].Attack(FindBestTarget(myAttackers[0]));
        if (myAttackers[1].ReadyToFire && myAttackers[1].TargetsInRange() != null)
        {
            // With the flag set and attacker 0 animating, attacker 1 fires only if attacker 0's
            // last target is among its own targets; otherwise it skips this frame.
            if (pauseAtk1WhenAtk2Fire)
            {
                if (myAttackers[0].IsAnimating)
                {
                    if (Array.Exists(myAttackers[1].TargetsInRange(), x => x == myAttackers[0].LastTarget))
                        myAttackers[1].Attack(myAttackers[0].LastTarget);
                }
                else
                {
                    myAttackers[1].Attack(FindBestTarget(myAttackers[1]));
                }
            }
            else
            {
                myAttackers[1].Attack(FindBestTarget(myAttackers[1]));
            }

        }
    }
    
    #endregion

    public void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView)
    {
        // Only the first two entries of the passed attacker array are used, and the other
        // component parameters are ignored.
        this.myAttackers = new DualAttacker[2];
        RangeOfView = rangeOfView;
        this.myAttackers[0] = myAttackers[0] as DualAttacker;
        this.myAttackers[1] = myAttackers[1] as DualAttacker;
        IsTurnedOn = false;

    }

    [SerializeField]
    bool pauseAtk1WhenAtk2Fire = true;
    /// <summary>
    /// Find the best target in range of the attacker
    /// </summary>
    /// <returns></returns>
    ITarget FindBestTarget(IAttacker atk)
    {
        var allTargets = atk.TargetsInRange();
        if (allTargets != null)
        {
            // Sort order puts targets with HasSoul first, then those with IsMovingToExit, then the
            // smallest RemainingDistance. Example: A (no soul, distance 3) and B (soul, distance
            // 9) give B first; two soulless, non-exiting targets at 5 and 2 give the one at 2
            // first.
            Array.Sort(allTargets, delegate (ITarget t1, ITarget t2)
            {
                UnitTarget target1 = t1 as UnitTarget;
                UnitTarget target2 = t2 as UnitTarget;

                if (target1.HasSoul != target2.HasSoul)
                    return target2.HasSoul.CompareTo(target1.HasSoul);

                if (target1.IsMovingToExit != target2.IsMovingToExit)
                    return target2.IsMovingToExit.CompareTo(target1.IsMovingToExit);

                //If t1 is less than t2, it returns -1, if t1 equals t2, it returns 0, and if t1 is greater than t2, it returns 1.
                return target1.RemainingDistance.CompareTo(target2.RemainingDistance);
            });
            // After the sort, index 0 is the highest-priority target; a null array from
            // TargetsInRange yields null.
            return allTargets[0];
        }
        return null;
    }
}
