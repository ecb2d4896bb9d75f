/*
 * Target picker for an orbital platform that fires at several enemies at once. Once per attacker
 * AttackDelay while turned on, Update picks up to shotCount random targets from the first
 * attacker's in-range list. It then raises TargetsPickedEvent with those targets and Damages. With
 * UseNewTargets set, targets are drawn fresh each shot. Otherwise picked targets are kept until
 * they start dying or change state, and are released when the AI turns off or is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrbitalPlatformAI : MonoBehaviour,IUnitAI
{

    public int Side { get; private set; }


    public bool Enabled { get { return this.enabled; } }

    public event Action<List<ITarget>, List<float>> TargetsPickedEvent;

    public event Action<AIStatesEnum, AIStatesEnum> StateChangedEvent;

    [SerializeField]
    protected ViewRelay myViewRelay;

    public bool IsWaitingForAnimationEnd { get; set; }

    public void Die_Uninit()
    {
        SetTurnedOn(false);
    }

    public void OnSpawnEnd()
    {
        if (myViewRelay != null)
            myViewRelay.gameObject.SetActive(true);
    }

    public float RangeOfView
    {
        get
        {
            if (myViewRelay != null)
                return myViewRelay.Range;

            return 0.0f;
        }

        set
        {
            // A ViewRelay child is created only for a positive range. It starts inactive until
            // OnSpawnEnd activates it.
            if (myViewRelay == null && value > 0.0f)
            {
                GameObject g = new GameObject("ViewRelay");
                g.layer = 2;
                g.transform.parent = transform;
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.transform.localRotation = Quaternion.Euler(Vector3.zero);
                g.SetActive(false);
                myViewRelay = g.AddComponent<ViewRelay>();
            }

            if (myViewRelay != null)
                myViewRelay.Range = value;
        }
    }

    private ModuleAttacker MyAttacker;
    private bool IsTurnedOn;

    public void SetComponent(ITarget myTarget, IMovement myMovement, IAttacker[] myAttackers, ISpawner mySpawner, float rangeOfView)
    {
        RangeOfView = rangeOfView;
        // Only the first attacker and the range are used here.
        MyAttacker = myAttackers[0] as ModuleAttacker;
        IsTurnedOn = false;
    }

    public void SetSide(int side)
    {
        Side = side;
    }

    public void SetTurnedOn(bool turned)
    {
        // StateChangedEvent fires only on a real transition between off and on.
        if (!IsTurnedOn && turned)
        {
            StateChangedEvent(AIStatesEnum.TurnedOffState, AIStatesEnum.AttackState); 
        }
        else if (IsTurnedOn && !turned)
        {
            StateChangedEvent(AIStatesEnum.AttackState, AIStatesEnum.TurnedOffState);
        }
        IsTurnedOn = turned;
    }

    private float nextShotTime;

    public List<float> Damages;
    public int shotCount;
    public bool UseNewTargets;
    List<ITarget> pickedTargets;
    private void Update()
    {
        // Firing waits until the attacker has an in-range list. The next shot time is set only
        // after a shot has been taken.
        if (Time.time > nextShotTime && IsTurnedOn && MyAttacker.TargetsInRangeThatCouldBeAttacked != null)
        {
            PickTargets();
            if (TargetsPickedEvent != null)
                TargetsPickedEvent(pickedTargets, Damages);
            nextShotTime = Time.time + MyAttacker.AttackDelay;
        }
        // In sticky mode, turning off unsubscribes from kept targets and reports an empty list, so
        // listeners drop them.
        if (!UseNewTargets && !IsTurnedOn)
            if (pickedTargets != null && pickedTargets.Count > 0)
            {
                foreach (var item in pickedTargets)
                {
                    item.DieStartEvent -= OnDieStart;
                    item.StateChangedEvent -= OnDieStart;
                }
                pickedTargets.Clear();
                if (TargetsPickedEvent == null)
                    return;
                TargetsPickedEvent(pickedTargets, Damages);

            }
    }

    private void PickTargets()
    {
        int index;
        if (pickedTargets == null)
            pickedTargets = new List<ITarget>();
        if (UseNewTargets)
        {
            pickedTargets.Clear();
        }
        List<int> freeIndexes = new List<int>();

        for (int i = 0; i < MyAttacker.TargetsInRangeThatCouldBeAttacked.Count; i++)
        {

            if (!pickedTargets.Contains(MyAttacker.TargetsInRangeThatCouldBeAttacked[i]))
            {
                freeIndexes.Add(i);
            }
        }

        // Starting at the kept count fills the list only up to shotCount. For example, with
        // shotCount 3, one kept target and five in range, two more targets are drawn without
        // repeats from the four free indexes.
        for (int i = pickedTargets.Count; i < shotCount && i < MyAttacker.TargetsInRangeThatCouldBeAttacked.Count && freeIndexes.Count > 0; i++)
        {
            index = freeIndexes[UnityEngine.Random.Range(0, freeIndexes.Count)];
            freeIndexes.Remove(index);
            pickedTargets.Add(MyAttacker.TargetsInRangeThatCouldBeAttacked[index]);

            // Kept targets are watched so that OnDieStart removes them once they begin dying or
            // change state.
            if (!UseNewTargets)
            {
                MyAttacker.TargetsInRangeThatCouldBeAttacked[index].DieStartEvent += OnDieStart;
                MyAttacker.TargetsInRangeThatCouldBeAttacked[index].StateChangedEvent += OnDieStart;
            }
        }
    }
    private void OnDieStart(ITarget t)
    {
        pickedTargets.Remove(t);
        t.DieStartEvent -= OnDieStart;
        t.StateChangedEvent -= OnDieStart;

    }

    void OnDestroy()
    {
        if (UseNewTargets == false)
        {
            if (pickedTargets == null)
                return;
            foreach (var item in pickedTargets)
            {
                item.DieStartEvent -= OnDieStart;
                item.StateChangedEvent -= OnDieStart;
            }
            pickedTargets.Clear();
        }
    }
}
