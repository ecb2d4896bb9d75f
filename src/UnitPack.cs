using System;
using System.Collections.Generic;

/// <summary>
/// A group of units that spawn one after another. Length is the time from the first unit to the
/// last, Hp the sum of their health.
/// </summary>
[Serializable]
public class UnitPack
{
    public List<UnitStats> Units = new List<UnitStats>();

    public float Length
    {
        get
        {
            float length = 0;
            for (int i = 1; i < Units.Count; i++)
            {
                length += SpawnDelayHolder.GetUnitSpawnDelay(Units[i - 1].model, Units[i].model);
            }
            return length;
        }
    }

    public float Hp
    {
        get
        {
            float hp = 0;
            foreach (var unit in Units)
            {
                hp += unit.MaxHp;
            }
            return hp;
        }
    }
}
