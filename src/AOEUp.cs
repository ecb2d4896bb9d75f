using UnityEngine;

/// <summary>
/// Raises the tower's splash through the stat bonus fields of ModulePrototype; other modules also
/// read its level for their own bonuses.
/// </summary>
[CreateAssetMenu(fileName = "AOEUp_1", menuName = "Mode/Stats/AOEUp", order = 4)]
public class AOEUp : ModulePrototype
{
}
