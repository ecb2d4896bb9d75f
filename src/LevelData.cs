/*
 * Asset that wraps one ObjectListItem of level data.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData_", menuName = "Level Data", order = 4)]
public class LevelData : ScriptableObject
{
    public ObjectListItem data;
}
