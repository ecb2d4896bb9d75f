/*
 * Spawner contract set up by Init with stats and an object. SpawnUnit returns an array for a path,
 * while SpawnUnitWithoutEvent returns one object at a position. IsSpawning can be set from
 * outside.
 */
using System;
using UnityEngine;

public interface ISpawner
{
	GameObject UnitToSpawn { get; }

	int Side { get; }

	bool IsSpawning { get; set; }

	int MaxSpawnUnits { get; }

	UnitSpawnStyle MySpawnStyle { get; }

	float SpawnDelay { get; }

	event Action<IBaseControl> SpawnEvent;

	float TimeSinceLastSpawn { get; }

	void Die_Uninit();

	void Init(SpawnerStats stats, GameObject obj);

	void SetSide(int side);

	GameObject[] SpawnUnit(MyPath path);

	GameObject SpawnUnitWithoutEvent(Vector3 position);
}
