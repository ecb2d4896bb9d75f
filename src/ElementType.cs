/// <summary>
/// None is 0. Prefab, texture and DamageK arrays are indexed by the value, in this order.
/// </summary>
public enum ElementType
{
	None,
	Air,
	Fire,
	Water,
	Earth
}
