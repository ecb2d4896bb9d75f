/*
 * Serializable spawner settings holding a spawn style, a delay and a unit cap. Clone returns a new
 * instance carrying the same three values.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnerStats :ICloneable{

	public UnitSpawnStyle MySpawnStyle;
	public float SpawnDelay;
	public int MaxSpawnUnits;

	/// <summary>
	/// The numberOfSpawns argument becomes MaxSpawnUnits.
	/// </summary>
	public SpawnerStats(UnitSpawnStyle uss,float delay, int numberOfSpawns){
		MySpawnStyle = uss;
		SpawnDelay = delay;
		MaxSpawnUnits = numberOfSpawns;
	}

	public object Clone ()
	{
		return new SpawnerStats (MySpawnStyle, SpawnDelay, MaxSpawnUnits);
	}
}
