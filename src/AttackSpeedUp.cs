using UnityEngine;

/// <summary>
/// Raises the tower's attack speed through the stat bonus fields of ModulePrototype; other modules also
/// read its level for their own bonuses.
/// </summary>
[CreateAssetMenu(fileName = "AttackSpeedUp_1", menuName = "Mode/Stats/AttackSpeedUp", order = 3)]
public class AttackSpeedUp : ModulePrototype
{
}
