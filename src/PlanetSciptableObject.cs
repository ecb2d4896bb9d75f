using UnityEngine;

/// <summary>
/// A planet's missions, with each mission button's position and line placement on the planet.
/// </summary>
public class PlanetSciptableObject : ScriptableObject
{
    public int PlanetIndex;
    public Race PlanetRace;
    public Mission[] MissionsStats;
    public Vector3[] Positions;
    public MissionLinePosition[] LinePosition;
}
