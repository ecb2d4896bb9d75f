/*
 * Tracks which IBaseControl objects with the same Side as this watcher are inside its trigger
 * collider. Entering adds them to units and raises UnitPassed with true. Leaving or starting to
 * die removes them and raises UnitPassed with false. unitsCount mirrors units.Count after each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimpleWatcher : MonoBehaviour
{
	public Collider MyCollider;
	public int Side;
	public List<IBaseControl> units;
	public int unitsCount;
	public event Action<IBaseControl, bool> UnitPassed;

	private void Awake()
	{
		units = new List<IBaseControl>();
		MyCollider = GetComponent<Collider>();
	}

	public void OnTriggerEnter(Collider other)
	{
		CheckAndAddBaseControl(other);
	}


	private void CheckAndAddBaseControl(Collider other)
	{
		var obj = other == null ? null : other.GetComponent<IBaseControl>();
		if (obj == null) return;
		obj.DieStartEvent += OnTargetDieEvent;
			if (obj.Side == this.Side)
			{
			units.Add(obj);
				if (UnitPassed != null)
				UnitPassed(obj, true);
			}

			unitsCount = units.Count;
	}

	private void OnTargetDieEvent(IBaseControl unit)
	{
		unit.DieStartEvent -= OnTargetDieEvent;
		if (this.units.Contains(unit))
		{
			this.units.Remove(unit);
			if (UnitPassed != null)
				UnitPassed(unit, false);
		}
		unitsCount = units.Count;
	}

	/// <summary>
	/// Unhooks the death listener from every listed unit, empties the list and drops all UnitPassed
	/// handlers.
	/// </summary>
	internal void Clear()
	{
		if (units != null)
		{
			foreach (var u in units)
			{
				u.DieStartEvent -= OnTargetDieEvent;
			}
			units.Clear();
		}
		UnitPassed = null;
		unitsCount = units.Count;
	}

	public void OnTriggerExit(Collider other)
	{
		var obj = other == null ? null : other.GetComponent<IBaseControl>();
		if (obj == null) return;
		// The death handler is removed on exit whether or not the object was listed.
		obj.DieStartEvent -= OnTargetDieEvent;
		if (this.units.Contains(obj))
		{
			this.units.Remove(obj);
			if (UnitPassed != null)
				UnitPassed(obj, false);
		}
		unitsCount = units.Count;
	}
}
