/*
 * Asset holding damage, attack speed and range bonuses for a drop area.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DropAreaBonus", menuName = "DropAreaBonus")]
public class DropAreaBonus : ScriptableObject
{
    public float DamageBonus;
    public float AtkSpeedBonus;
    public float RangeBonus;
}
