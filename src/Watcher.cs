/*
 * Tracks which units are inside this object's trigger collider and raises UnitsUpdated whenever
 * that set changes, including when a unit dies. It also hands out random points around three
 * marker transforms. Entering subscribes to the object's DieStartEvent, and leaving or dying
 * unsubscribes, so a dead unit is dropped even though it never leaves the trigger. In this file
 * the side lists are only read and pruned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Watcher : MonoBehaviour
{
    public Transform BackPointObj;
    public float BackPointSpreadRadius;
    /// <summary>
    /// Each read gives a new random point on the XZ plane within the radius around the marker. With
    /// radius 2 and offset (0.5, -0.25), it yields the marker position plus (1, 0, -0.5).
    /// </summary>
    public Vector3 BackPoint { get { Vector2 offset = UnityEngine.Random.insideUnitCircle; return new Vector3(offset.x, 0f, offset.y) * BackPointSpreadRadius + BackPointObj.position; } }

    public Transform CenterPointObj;
    public float CenterPointSpreadRadius;
    internal Vector3 CenterPoint { get { Vector2 offset = UnityEngine.Random.insideUnitCircle; return new Vector3(offset.x, 0f, offset.y) * CenterPointSpreadRadius + CenterPointObj.position; } }

    public Transform FrontPointObj;
    public float FrontSpreadRadius;
    internal Vector3 FrontPoint { get { Vector2 offset = UnityEngine.Random.insideUnitCircle; return new Vector3(offset.x, 0f, offset.y) * FrontSpreadRadius + FrontPointObj.position; } }

    public event Action<Watcher> UnitsUpdated;

    public Collider MyCollider;

    public List<IBaseControl> units0Side;
    public List<IBaseControl> units1Side;
    public List<IBaseControl> units;

    public void Awake()
    {
        units0Side = new List<IBaseControl>();
        units1Side = new List<IBaseControl>();

        units = new List<IBaseControl>();

        MyCollider = GetComponent<Collider>();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other == null)
            return;
        IBaseControl control = other.GetComponent<IBaseControl>();

        if (control == null)
            return;

        // Any IBaseControl is subscribed, but only units are added to the list.
        control.DieStartEvent += OnTargetDieEvent;

        if (control.MyObjectType == ObjectType.UNIT)
        {
            units.Add(control);
            
            UnitsUpdated?.Invoke(this);
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
    }

    private void OnTargetDieEvent(IBaseControl unit)
    {
        unit.DieStartEvent -= OnTargetDieEvent;

        if (units.Contains(unit))
            units.Remove(unit);

        if (units0Side.Contains(unit))
            units0Side.Remove(unit);
        else
        if (units1Side.Contains(unit))
            units1Side.Remove(unit);

        UnitsUpdated?.Invoke(this);
    }

    public void OnTriggerExit(Collider other)
    {
        if (other == null)
            return;
        IBaseControl control = other.GetComponent<IBaseControl>();

        if (control == null)
            return;

        control.DieStartEvent -= OnTargetDieEvent;
        

        if (units.Contains(control))
            units.Remove(control);

        if (units0Side.Contains(control))
            units0Side.Remove(control);
        else
        if (units1Side.Contains(control))
            units1Side.Remove(control);

        UnitsUpdated?.Invoke(this);
    }

    /// <summary>
    /// Side 0 or 1 picks that side's list, and any other value picks all units. The arrays are
    /// copies, so callers cannot change the lists.
    /// </summary>
    public IBaseControl[] GetunitsInArea(int Side = -1)
    {
        switch (Side)
        {
            case 0:
                return units0Side.ToArray();
            case 1:
                return units1Side.ToArray();
            default:
                return units.ToArray();
        }
    }

    /// <summary>
    /// Side 1 gets side 0 as enemies, and every other value, not just 0, gets side 1.
    /// </summary>
    public IBaseControl[] GetEnemies(int side) => side == 1 ? units0Side.ToArray() : units1Side.ToArray();

    public IBaseControl[] GetAllies(int side) => side == 1 ? units1Side.ToArray() : units0Side.ToArray();

    /// <summary>
    /// A zero-radius overlap at the point lists the colliders that contain it. The point counts as
    /// inside when this object's own collider is among them.
    /// </summary>
    internal bool IsInside(Vector3 point)
    {
        Collider[] cols = Physics.OverlapSphere(point, 0f);

        if (cols != null)
            foreach (var item in cols)
            {
                if (item.Equals(MyCollider))
                    return true;
            }


        return false;
    }
}
