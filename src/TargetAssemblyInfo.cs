using System;
using UnityEngine;

[Serializable]
public class TargetAssemblyInfo :ICloneable{
	[SerializeField]
	string TargetScriptS;
	public TargetStats Stats;
	public TargetAssemblyInfo(string TargetScriptS, TargetStats Stats)
	{
		this.TargetScriptS = TargetScriptS;
		this.Stats = Stats;

		if (TargetScript == null|| Stats == null) 
			throw new System.Exception ();
	}

	public Type TargetScript{
		get{ return Type.GetType (TargetScriptS.Trim());}
		set{ TargetScriptS = value.ToString();}
	}

	public object Clone ()
	{
		if (Stats != null)
			return new TargetAssemblyInfo (TargetScriptS,
				Stats.Clone () as TargetStats);
		else
			return null;
	}
}

[Serializable]
public class TargetStats :ICloneable{
	public float Armor;
	public float HP;
	public ArmorType MyArmorType;
	public float Size;
	public int EvasionChance;

	public TargetStats(float armor,float hp,ArmorType armorType, float size, int evasionChance)
	{
		Armor = armor;
		HP = hp;
		MyArmorType = armorType;
		Size = size;
		EvasionChance = evasionChance;
	}

	#region ICloneable implementation

	public object Clone ()
	{
		return new TargetStats(Armor,HP,MyArmorType,Size,EvasionChance);
	}

	#endregion

	
}
