/// <summary>
/// Formats a signed percentage in green or red color tags; zero counts as green.
/// </summary>
public static class StaticHelper
{
    public static string TowerStatsInPercents(int value)
    {
        return (value >= 0 ? "[00ff00]+" : "[ff0000]") + value + "%[-]";
    }
}
