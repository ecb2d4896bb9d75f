/// <summary>
/// Armour kind of a target; no member is named by the code yet.
/// </summary>
public enum ArmorType
{
}
