/*
 * Serializable per-room entry in the Terran level data, handed to a room by its list position.
 */
using System;
using UnityEngine;

[Serializable]
public class TerranRoomDate
{
    public int level;
    public UnitStats stat;
    public int pathIndex;
    public float duration;
    public int count;
}
