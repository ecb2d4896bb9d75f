/// <summary>
/// Four corner positions numbered 0 to 3, starting with TOP_RIGHT.
/// </summary>
public enum MissionLinePosition
{
	TOP_RIGHT,
	BOTTOM_RIGHT,
	TOP_LEFT,
	BOTTOM_LEFT
}
