using System;
using System.Collections.Generic;

/// <summary>
/// Zerg map debuffs of one level.
/// </summary>
[Serializable]
public class ZergLevelData
{
    public string LevelId;
    public List<ZergDebuffDate> data = new List<ZergDebuffDate>();
}
