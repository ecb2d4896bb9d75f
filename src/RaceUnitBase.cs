/*
 * Serializable pairing of a UnitBase with its map race type.
 */
using System;

[Serializable]
public struct RaceUnitBase
{
	public UnitBase Unit;

	public MapRaceType raceType;
}
