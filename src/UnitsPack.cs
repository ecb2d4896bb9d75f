/*
 * A group of units with its total energy cost; packs sort ascending by ResultCosts, and a null
 * pack sorts before any pack.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UnitsPack :IComparable<UnitsPack>
{
    public int ResultCosts;
    public bool Remove;
    public string diff = "";
    public List<UnitStats> units = new List<UnitStats>(); 
    public int CompareTo(UnitsPack other)
    {
        if (other == null)
        {
            return 1;
        }
        return ResultCosts.CompareTo(other.ResultCosts);
    }
}
