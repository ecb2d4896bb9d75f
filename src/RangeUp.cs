using UnityEngine;

/// <summary>
/// Raises the tower's range through the stat bonus fields of ModulePrototype; other modules also
/// read its level for their own bonuses.
/// </summary>
[CreateAssetMenu(fileName = "RangeUp_1", menuName = "Mode/Stats/RangeUp", order = 5)]
public class RangeUp : ModulePrototype
{
}
