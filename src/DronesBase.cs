/// <summary>
/// Tower whose weapons are drones flying around it; the drones are driven by its AI.
/// </summary>
public class DronesBase : TowerBase
{
}
