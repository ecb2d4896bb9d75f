using System;
using System.Collections.Generic;

/// <summary>
/// Terran map settings of one level: door costs and the rooms, by room index.
/// </summary>
[Serializable]
public class TerranLevelData
{
    public string LevelId;
    public TerranDoorData doorCost = new TerranDoorData();
    public List<TerranRoomDate> roomData = new List<TerranRoomDate>();
}
