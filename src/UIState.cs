/// <summary>
/// UI states: CardSelected 0, CardDraged 1, UIActive 2.
/// </summary>
public enum UIState
{
	CardSelected,
	CardDraged,
	UIActive
}
