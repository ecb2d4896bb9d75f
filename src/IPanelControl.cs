/// <summary>
/// Panel contract: Show opens at a widget depth with optional parameters, and Hide animates unless
/// told not to.
/// </summary>
public interface IPanelControl
{
	void Show(int widgetDepth, object[] parametres = null);

	void Hide(bool withAnimation = true);

	int Depth { get; }
}
