/*
 * Directs a fixed set of drone units using the targeting events of its first attacker. When a
 * target comes in range, the first free drone attacks it; when a drone stops stalking, it gets a
 * random target from those the attacker can currently hit. SetComponent must run before Start,
 * because Start subscribes to the attacker that SetComponent stores. SetTurnedOn switches the
 * component, every drone and the IsTurnedOn flag together and reports the state change. Both
 * handlers do nothing while the AI is turned off.
 */
using System;
using UnityEngine;

public class StalkerDronesAI : MonoBehaviour, IUnitAI
{
    public int Side { get; private set; }

    [SerializeField]
    protected ViewRelay myViewRelay;

    ModuleAttacker MyAttacker;

    bool IsTurnedOn;

    float timeForNextAttack;

    public StalkerDroneUnit[] DroneUnits;

    /// <summary>
    /// The counter starts at -1 so that the first NextDrone call returns index 0; it wraps back to
    /// 0 after the last drone.
    /// </summary>
    short droneCounter = -1;

    private void Start()
    {
        SubscribeToEvents();
    }

    void SubscribeToEvents()
    {
        MyAttacker.TargetInRange += TargetInRange;
        foreach (var stalkerDown in DroneUnits)
        {
            stalkerDown.OnStalkingStop += OnStalkingStop;
        }
    }

    void OnStalkingStop(StalkerDroneUnit drone)
    {
        if (!IsTurnedOn)
        {
            return;
        }

        // The drone that stopped is given a new target directly; if no target is picked, it stays
        // idle.
        ITarget iTarget = PickTarget();

        if (iTarget == null)
        {
            return;
        }

        drone.Attack(iTarget);
    }



    void TargetInRange(IAttacker arg1, ITarget arg2)
    {
        if (!IsTurnedOn)
        {
            return;
        }

        // Only one drone is sent per in-range event; if no drone is free, the target is ignored.
        foreach (var stalkerDown in DroneUnits)
        {
            if (stalkerDown.isFree) {
                stalkerDown.Attack(arg2);
                break;
            }
        }

    }

    public bool Enabled => enabled;

    public bool IsWaitingForAnimationEnd { get; set; }

    public float RangeOfView { get {
            if (myViewRelay != null)
            {
                return myViewRelay.Range;
            }
            else
            {
                return 0f;
            }
        } set {
            // A ViewRelay child on layer 2 is created only when a positive range is set and no
            // relay exists yet; it stays inactive until OnSpawnEnd. A value of zero or less with
            // no relay is dropped.
            if (myViewRelay == null && value > 0)
            {
                GameObject triggerColliderObj = new GameObject("ViewRelay")
                {
                    layer = 2
                };
                triggerColliderObj.transform.parent = transform;
                triggerColliderObj.transform.localPosition = Vector3.zero;
                triggerColliderObj.transform.localScale = Vector3.one;
                triggerColliderObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                triggerColliderObj.SetActive(false);
                myViewRelay = triggerColliderObj.AddComponent<ViewRelay>();
            }
            if (myViewRelay != null)
            {
                myViewRelay.Range = value;
            }
        } }

    public event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

    public void Die_Uninit()
    {
        SetTurnedOn(false);
    }

    public void OnSpawnEnd()
    {
        if (myViewRelay != null)
        {
            myViewRelay.gameObject.SetActive(true);
        }
    }

    public void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView)
    {
        RangeOfView = rangeOfView;

        // Only the first attacker is used, and it must be a ModuleAttacker, otherwise MyAttacker
        // is null.
        MyAttacker = myAttackers[0] as ModuleAttacker;

        // The AI starts turned off; SetTurnedOn(true) is needed before the drones receive any
        // targets.
        IsTurnedOn = false;
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public void SetTurnedOn(bool turned)
    {
        enabled = turned;

        if (enabled)
        {
            foreach (var item in DroneUnits)
            {
                item.Enable();
            }
            // Turning on is reported as TurnedOffState to AttackState, and turning off as the
            // reverse.
            StateChangedEvent.Invoke(AIStatesEnum.TurnedOffState, AIStatesEnum.AttackState);
        } else
        {
            foreach (var item in DroneUnits)
            {
                item.Disable();
            }
            StateChangedEvent.Invoke(AIStatesEnum.AttackState, AIStatesEnum.TurnedOffState);
        }


        // The flag is set last, after the drones have been switched.
        IsTurnedOn = turned;
    }

    void Update()
    {
    }

    StalkerDroneUnit NextDrone()
    {
        droneCounter++;
        if (droneCounter >= DroneUnits.Length)
        {
            droneCounter = 0;
        }

        return DroneUnits[droneCounter];
    }

    ITarget PickTarget()
    {
        if (MyAttacker.TargetsInRangeThatCouldBeAttacked == null || MyAttacker.TargetsInRangeThatCouldBeAttacked.Count == 0)
        {
            return null;
        }

        // Random.Range with int arguments excludes the maximum, so any valid index in the list can
        // be picked.
        return MyAttacker.TargetsInRangeThatCouldBeAttacked[UnityEngine.Random.Range(0, MyAttacker.TargetsInRangeThatCouldBeAttacked.Count)];
    }
}
