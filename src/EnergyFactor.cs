/*
 * Narrows a value for one tower type by bisection: a win lowers Max to the midpoint, and a loss
 * raises Min.
 */
using System;
using UnityEngine;


[Serializable]
public class EnergyFactor
{
	public TowerType type;
	public float Min;
	public float Max;
	public EnergyFactor(TowerType type, float Max)
	{
		Min = 0.1f;
		this.Max = Max;
		this.type = type;
	}

	public bool ISCloseEnough
	{
		get
		{
			return Max - Min < 0.05f;
		}
	}

	public float Mean
	{
		get
		{
			return ((Min + Max) / 2);
		}
	}
    
	/// <summary>
	/// Returns the midpoint of the narrowed range, which is the next value to try. With Min 0.1 and
	/// Max 1 it sets Max to 0.55 and returns 0.325.
	/// </summary>
	public float Won()
	{
		Max = Mean;
		return Mean;
	}

	public float Lost()
	{
		Min = Mean;
		return Mean;
	}
}
