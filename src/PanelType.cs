/// <summary>
/// Widget depths of the panels opened from the battle scene.
/// </summary>
public enum PanelType
{
	Encyclopedia = 10,
	Tutorial = 20
}
