using System;
using UnityEngine;

[Serializable]
public class AIAssemblyInfo {
	[SerializeField]
	string aIScriptS; 
	public AIAssemblyInfo (string aIScriptS)
	{
		this.aIScriptS = aIScriptS;
		if (AIScript == null)
			throw new System.Exception ();
	}

	public Type AIScript{
		get{ return Type.GetType(aIScriptS.Trim());}
		set{ aIScriptS = value.ToString().Trim();}
	}
}

[Serializable]
public class AttackAssemblyInfo :ICloneable {
	[SerializeField]
	string AttackScriptS;
	public AttackStats Stats;
	public AttackAssemblyInfo(string AttackScriptS,AttackStats Stats)
	{
		this.AttackScriptS = AttackScriptS;
		this.Stats = Stats;
		if (AttackScript == null || Stats == null)
			throw new System.Exception ();
	}

	public Type AttackScript{
		get{ return Type.GetType(AttackScriptS.Trim());}
		set{ AttackScriptS = value.ToString().Trim();}
	}

	public object Clone ()
	{
		return new AttackAssemblyInfo(AttackScriptS,Stats.Clone() as AttackStats);
	}
}

[Serializable]
public class AttackStats :ICloneable{
	public float Damage;
	public float MinRange;
	public float AttackSpeed;
	public AttackType MyAttackType;
	public DamageType MyDamageType;
	public float Range;
	public float AOERange;
	public int CritChance;
	public float CritMultiplier;
	public string[] Effects;
	public TargetType TargetType;

	public AttackStats(float damage, float attackSpeed, 
		AttackType attackType, DamageType damageType, float range,float minRange,float aOERange,int critChance,float critMultiplier,string[] effects,TargetType targetType)
	{
		Damage = damage;
		AttackSpeed = attackSpeed;
		MyAttackType = attackType;
		MyDamageType = damageType;
		Range = range;
		MinRange = minRange;
		AOERange = aOERange;
		CritChance = critChance;
		CritMultiplier = critMultiplier;
		Effects = effects;
		TargetType = targetType;
	}

	public float AttackDelay{
		get{ return 100 / AttackSpeed;}
	}

	public object Clone ()
	{
		return new AttackStats(Damage,AttackSpeed,MyAttackType,MyDamageType,Range,MinRange,AOERange,CritChance,CritMultiplier,Effects,TargetType);
	}
}

[Serializable]
public class BaseAssemblyInfo : ICloneable{
	[SerializeField]
	string BaseScriptS;
	public BaseStats Stats;

	public BaseAssemblyInfo(string BaseScriptS, BaseStats Stats)
	{
		this.BaseScriptS = BaseScriptS;
		this.Stats = Stats;

		if (BaseScript == null|| Stats == null) 
			throw new System.Exception("base constructor failed");
	}

	public Type BaseScript{
		get{ return Type.GetType (BaseScriptS.Trim ());}
		set{ BaseScriptS = value.ToString ();}
	}

	public object Clone ()
	{
		if (Stats != null)
			return new BaseAssemblyInfo (BaseScriptS.Clone () as string
			,Stats.Clone () as BaseStats
			);
		else
			return null;
	}


}

[Serializable]
public class BaseStats : ICloneable{
	public Race MyRace;
	public float TimeMax;
	public float RangeOfView;
	public bool HasFly;
	public int Level;

	public BaseStats(Race MyRace,float TimeMax,float RangeOfView,bool HasFly,int Level){
		this.MyRace = MyRace;
		this.TimeMax = TimeMax;
		this.RangeOfView = RangeOfView;
		this.HasFly = HasFly;
		this.Level = Level;
	}



	public object Clone ()
	{
		return new BaseStats (MyRace, TimeMax, RangeOfView, HasFly, Level);
	}
}

[Serializable]
public class MovementAssemblyInfo :ICloneable{
	[SerializeField]
	string MovementScriptS;
	public MovementStats Stats;
	public MovementAssemblyInfo(string MovementScriptS, MovementStats Stats)
	{
		this.MovementScriptS = MovementScriptS;
		this.Stats = Stats;

		if (MovementScript == null || Stats == null)
			throw new System.Exception ();
	}

	public Type MovementScript{
		get{ return Type.GetType (MovementScriptS.Trim());}
		set{ MovementScriptS = value.ToString().Trim();}
	}

	public object Clone ()
	{
		if (Stats != null) {
			return new MovementAssemblyInfo (MovementScriptS, Stats.Clone () as MovementStats);
		} else {
			return null;
		}
	}
}

[Serializable]
public class MovementStats :ICloneable{
	public float MoveSpeed;
	public float AgentSize;
	public int Priority;
	public MovementStats(float moveSpeed, float size, int priority=50)
	{
		MoveSpeed = moveSpeed;
		AgentSize = size;
		Priority = priority;
	}

	public object Clone ()
	{
		return new MovementStats (MoveSpeed, AgentSize, Priority);
	}
}

[Serializable]
public class ObjectAssemblyInfo :ICloneable{
	public ObjectType MyObjectType;
	public string ObjectId;
	[SerializeField]
	AIAssemblyInfo MyAIs;
	[SerializeField]
	AttackAssemblyInfo[] MyAttackersS;
	[SerializeField]
	BaseAssemblyInfo MyBaseS;
	[SerializeField]
	MovementAssemblyInfo MyMovementS;
	public GameObject MyPrefab;
	[SerializeField]
	SpawnerAssemblyInfo MySpawnerS;
	[SerializeField]
	TargetAssemblyInfo MyTargetS;
	[SerializeField]
	UnitVisualScriptInfo MyUnitVisualS;

	public ObjectAssemblyInfo ()
	{
	}
	private ObjectAssemblyInfo (ObjectType MyObjectType, string ObjectId, 
		AIAssemblyInfo MyAIs, AttackAssemblyInfo[] MyAttackersS, 
		BaseAssemblyInfo MyBaseS,
		MovementAssemblyInfo MyMovementS,
		SpawnerAssemblyInfo MySpawnerS, TargetAssemblyInfo MyTargetS, UnitVisualScriptInfo MyUnitVisualS)
	{
		this.MyObjectType = MyObjectType;
		this.ObjectId = ObjectId;
		this.MyAIs = MyAIs;
		this.MyAttackersS = MyAttackersS;
		this.MyBaseS = MyBaseS;
		this.MyMovementS = MyMovementS;
		this.MySpawnerS = MySpawnerS;
		this.MyTargetS = MyTargetS;
		this.MyUnitVisualS = MyUnitVisualS;
	}

	public AIAssemblyInfo MyAI{
		get{ 
			if(MyAIs==null||MyAIs.AIScript==null)
				return  null;
			else
				return MyAIs; 
			}
		set{ MyAIs = value;}
	}
	public AttackAssemblyInfo[] MyAttackers{
		get{ 
			if(MyAttackersS == null || MyAttackersS.Length <= 0)
				return  null;
			else
				return MyAttackersS; }
		set{ MyAttackersS = value;}
	}
	public BaseAssemblyInfo MyBase{
		get{ 
			if(MyBaseS == null || MyBaseS.BaseScript == null)
				return null;
			else
				return MyBaseS; }
		set{ MyBaseS = value;}
	}
	public MovementAssemblyInfo MyMovement{
		get{ 
			if(MyMovementS == null || MyMovementS.MovementScript == null)
				return null;
			else
				return MyMovementS; }
		set{ MyMovementS = value;}
	}

	public SpawnerAssemblyInfo MySpawner{
		get{ 
			if(MySpawnerS == null || MySpawnerS.SpawnerScript == null)
				return null;
			else
				return MySpawnerS; }
		set{ MySpawnerS = value;}
	}
	public TargetAssemblyInfo MyTarget{
		get{ 
			if(MyTargetS == null || MyTargetS.TargetScript == null)
				return null;
			else
				return MyTargetS; }
		set{ MyTargetS = value;}
	}

	public UnitVisualScriptInfo MyUnitVisual{
		get{ 
			if(MyUnitVisualS == null || MyUnitVisualS.UnitVisualScript == null)
				return null;
			else
				return MyUnitVisualS; }
		set{ MyUnitVisualS = value;}
	}

	#region ICloneable implementation

	public object Clone ()
	{
		return new ObjectAssemblyInfo (MyObjectType, ObjectId,
			MyAI,
			CloneAttackers(),
			MyBase == null ? null : MyBaseS.Clone () as BaseAssemblyInfo,
			MyMovement == null ? null : MyMovementS.Clone () as MovementAssemblyInfo,
			MySpawner == null ? null : MySpawnerS.Clone () as SpawnerAssemblyInfo,
			MyTarget == null ? null : MyTargetS.Clone () as TargetAssemblyInfo,
			MyUnitVisualS);
	}

	AttackAssemblyInfo[] CloneAttackers()
	{
		if (MyAttackersS == null || MyAttackersS.Length == 0)
			return null;
		var Ats = new AttackAssemblyInfo[MyAttackersS.Length];
		for (int i = 0; i < MyAttackersS.Length; i++)
			Ats [i] = MyAttackersS [i].Clone () as AttackAssemblyInfo;
		return Ats;
	}

	#endregion
}
