/// <summary>
/// Quality levels in order: Low 0, Normal 1, Hight 2.
/// </summary>
public enum Quality
{
	Low,
	Normal,
	Hight
}
