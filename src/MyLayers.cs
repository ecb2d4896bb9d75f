/// <summary>
/// Содержит константы слоев.
/// </summary>
public class MyLayers
{
	/// <summary>
	/// Each constant is a Unity layer index in the 0 to 31 range, not a bit mask.
	/// </summary>
	public const int DEFAULT_LAYER = 0;
	public const int IGNORE_LAYER = 2;
	public const int UI_LAYER = 5;
	public const int BOUNDARIES_LAYER = 8;
	public const int UNITS_LAYER = 9;
	public const int BG_LAYER = 10;
	public const int PROJECTILES_LAYER = 11;
	public const int VISUAL_COLLIDER_LAYER = 12;
	/// <summary>
	/// Shares index 12 with VISUAL_COLLIDER_LAYER, so both names select the same layer.
	/// </summary>
	public const int NavMeshLayer = 12;
	public const int UI3D = 13;
}
