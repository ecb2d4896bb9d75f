/*
 * Stores a count and per-element unit counts as an editor-created asset.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "NewUnitPool",menuName = "UnitStatsPool")]
public class UnitStatsPool : ScriptableObject
{
    public int Count;
    public int AllUnit;
    public int WaterUnit;
    public int EarthUnit;
    public int FireUnit;
    public int AirUnit;
}
