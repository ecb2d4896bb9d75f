/*
 * Serializable visual setup for a unit. It stores a type name that is resolved with Type.GetType
 * on each read, and stats that name a visual object and a walking speed.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitVisualScriptInfo{
	[SerializeField]
	string UnitVisualScriptS;
	public UnitVisualStats Stats;

	public UnitVisualScriptInfo(UnitVisualStats Stats=null){
		this.Stats = Stats;
	}

	public Type UnitVisualScript{
		// The name is trimmed before lookup, and an unknown name yields null.
		get{ return Type.GetType(UnitVisualScriptS.Trim());}
		set{ UnitVisualScriptS = value.ToString().Trim();}
	}
}

[Serializable]
public class UnitVisualStats {
	public string VisualObject;
	public float WalckSpeed = 1;

	public UnitVisualStats(string VisualObject, float walckSpeed){
		this.VisualObject = VisualObject;
		WalckSpeed = walckSpeed;
	}
}
