/// <summary>
/// Side numbers as ints, since sides are stored in int fields. Towers are side 0, units side 1.
/// </summary>
public static class Side
{
	public const int Hero = 1;
}
