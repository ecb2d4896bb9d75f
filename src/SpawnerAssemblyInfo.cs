using System;
using UnityEngine;

[Serializable]
public class SpawnerAssemblyInfo :ICloneable{
	[SerializeField]
	string SpawnerScriptS;
	public SpawnerStats Stats;
	public GameObject UnitToSpawn;

	public SpawnerAssemblyInfo(){
		
	}
	SpawnerAssemblyInfo(string SpawnerScriptS,SpawnerStats Stats,GameObject UnitToSpawn)
	{
		this.SpawnerScriptS = SpawnerScriptS;
		this.Stats = Stats;
		this.UnitToSpawn = UnitToSpawn;
	}

	public Type SpawnerScript{
		get{ return Type.GetType(SpawnerScriptS.Trim());}
		set{ SpawnerScriptS = value.ToString().Trim();}
	}

	public object Clone ()
	{
		if(Stats!=null)
		return new SpawnerAssemblyInfo (SpawnerScriptS, Stats.Clone () as SpawnerStats,
			NGUITools.AddChild (UnitToSpawn.transform.parent.gameObject, UnitToSpawn));
		else
			return null;
	}
}
