/*
 * Attaches aura bonuses as a component. AddBuff looks for an existing AuraBuff with the same tag:
 * if it holds different aura data, the call returns null and the old buff stays. Otherwise the old
 * component is destroyed, and a new one copies the aura's type and bonuses before Init.
 */
using System;


using UnityEngine;

public class AuraBuff : Buff
{
	
	public Aura AuraData;
	public float damage;
	public float range;
	public float speeed;
	public float aoe; 
	public AuraType auraType;
   
  
    

	internal static AuraBuff AddBuff(GameObject go, TowerBase tB, Type buffType, float duration, Aura data, int Stacks = 1, BuffTag tag = BuffTag.None,bool force = false, bool replace = false)
	{
		AuraBuff[] auras = go.GetComponents<AuraBuff>();  
		foreach (AuraBuff aura in auras)
		{
			if (aura.MyTag == tag)
			{
				if (aura.AuraData != data)
				{
					return null;
				}
              
				GameObject.DestroyImmediate(aura);
				break;
			}
		} 
		
		AuraBuff b = go.AddComponent<AuraBuff>();
		b.AuraData = data;
		b.auraType = data.AuraType;
		b.damage = data.DamageBonus;
		b.range = data.RangeBonus;
		b.speeed = data.SpeedBonus;
		b.aoe = data.AOEBonus;

		if (b == null)
		{
			return null;
		}
        
		b.Init(tB, buffType, duration, tag);
		return b;
	}
}
