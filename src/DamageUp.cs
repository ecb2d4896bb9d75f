using UnityEngine;

/// <summary>
/// Raises the tower's damage through the stat bonus fields of ModulePrototype; other modules also
/// read its level for their own bonuses.
/// </summary>
[CreateAssetMenu(fileName = "DamageUp_1", menuName = "Mode/Stats/DamageUp", order = 2)]
public class DamageUp : ModulePrototype
{
}
