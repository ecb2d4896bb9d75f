using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit classes, each a list of unit stats from the weakest to the strongest variant; a unit is
/// swapped only for its neighbour in its own class.
/// </summary>
public class UnitsClassScriptableObject : MonoBehaviour
{
    public static UnitsClassScriptableObject Link = null;

    [SerializeField]
    private List<UnitClass> classes = new List<UnitClass>();

    [Serializable]
    public class UnitClass
    {
        public List<UnitStats> Units = new List<UnitStats>();
    }

    /// <summary>
    /// The first instance becomes Link and survives scene loads; a later copy removes itself.
    /// </summary>
    void Awake()
    {
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Returns null for the strongest of its class or a unit in no class.
    /// </summary>
    public UnitStats GetStrongerUnit(UnitStats unit)
    {
        return GetNeighbour(unit, 1);
    }

    /// <summary>
    /// Returns null for the weakest of its class or a unit in no class.
    /// </summary>
    public UnitStats GetWeakerUnit(UnitStats unit)
    {
        return GetNeighbour(unit, -1);
    }

    private UnitStats GetNeighbour(UnitStats unit, int step)
    {
        foreach (UnitClass unitClass in classes)
        {
            int i = unitClass.Units.IndexOf(unit);
            if (i != -1)
            {
                i += step;
                return i >= 0 && i < unitClass.Units.Count ? unitClass.Units[i] : null;
            }
        }
        return null;
    }
}
