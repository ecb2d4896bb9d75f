/*
 * Raises ReadyToCast once per cooldown while the parent is active and the unit's AI is enabled.
 * SetShieldToUnits then gives one shield to every other watched unit that has a target.
 */
using System;
using UnityEngine;

public class ProtossShieldCreatorUnit : MonoBehaviour
{
    [SerializeField]
    private SimpleWatcher watcher;
    [SerializeField]
    private UnitBase myBase;
    private float CDDuration = 15;
    private float RandomStart = 5;
    private float tmpTime;

    public event Action ReadyToCast;

    private void Awake()
    {
        // Random.Range with floats includes both ends, so the 15-second cooldown becomes anywhere
        // from 10 to 21 seconds per instance.
        CDDuration = CDDuration + UnityEngine.Random.Range(RandomStart*-1, RandomStart+1);
    }

    private void FixedUpdate()
    {
        
        if (gameObject.transform.parent.gameObject.activeInHierarchy && CanCreateShield && myBase.MyAI.Enabled)
        {
            tmpTime = Time.time + CDDuration;
            if (ReadyToCast != null)
                ReadyToCast();
        }
    }
    

    private bool CanCreateShield
    {
        get
        {
            return Time.time > tmpTime;
        }
    }

    public void SetShieldToUnits()
    {
        foreach (var unit in watcher.units)
        {
            if (unit is UnitBase && (unit as UnitBase) != myBase && unit.myTarget != null)
            {
                unit.myTarget.AddShield(1);
            }
        }
    }

}
