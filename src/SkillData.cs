using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skill's table: DataItems[level - 1] holds the values of that level. The skill opens once
/// missionToOpen missions are done.
/// </summary>
public class SkillData : ScriptableObject
{
    public SkillType type;
    public int missionToOpen;
    public List<DataItem> DataItems = new List<DataItem>();

    [Serializable]
    public class DataItem
    {
        public int Cost;
        public float Factor;
        public float Duration;
    }
}
