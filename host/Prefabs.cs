using UnityEngine;

/// <summary>The battle's prefabs (towers, units, their parts) and the combos, kept under an inactive holder.</summary>
public static class Prefabs
{
    public static void Create()
    {
    }

    /// <summary>The tower prefab of a tower base (Basis) by its name.</summary>
    public static GameObject Tower(string basisName)
    {
        return null;
    }

    /// <summary>The enemy unit prefab that UnitPoolSpawner copies for every spawn.</summary>
    public static UnitBase Unit()
    {
        return null;
    }
}
