/*
 * Adds an OnKillStackBuff component to a tower's GameObject, limiting stacking against buffs that
 * share its type or tag. With force set, a new buff is always added, after removing matching buffs
 * when replace is also set. Without force, Stacks is a remaining allowance that is used up once
 * for each matching buff.
 */
using System;
using System.Linq;
using UnityEngine;

public class OnKillStackBuff : Buff
{
	public float Percentage;
	internal static OnKillStackBuff AddBuff(TowerBase t, TowerBase tB, Type buffType, float duration, int Stacks = 1, BuffTag tag = BuffTag.None, bool force = false, bool replace = false)
	{
		GameObject go = t.gameObject;
		return AddBuff(go, tB, buffType, duration, Stacks, tag, force, replace);
	}
	internal static OnKillStackBuff AddBuff(GameObject go, TowerBase tB, Type buffType, float duration, int Stacks = 1, BuffTag tag = BuffTag.None, bool force = false, bool replace = false)
	{

		Buff[] buffs = go.GetComponents<Buff>();
		if (force)
		{
			if (replace)
			{
				foreach (Buff item in buffs)
				{
					if (item.BuffType == buffType || (item.MyTag != BuffTag.None && item.MyTag == tag))
					{
						DestroyImmediate(item);
					}
				}
			}
			OnKillStackBuff buff = go.AddComponent<OnKillStackBuff>();
			if (buff == null)
			{
				return null;
			}
			buff.Init(tB, buffType, duration, tag);
			return buff;
		}
		foreach (Buff item in buffs)
		{
			if (item.BuffType == buffType || (item.MyTag != BuffTag.None && item.MyTag == tag))
			{
				// With Stacks=3 and two matches, Stacks counts down 3, 2, 1 and a third buff is
				// added. A third match instead hits Stacks==1, which only extends the existing
				// duration and returns null.
				if (Stacks == 1)
				{
					// Extending an Immortality buff to a longer duration also switches off the
					// target's EnabledToAttack.
					if ((item.MyTag == BuffTag.Immortality) && (item.Duration < duration))
					{
						ITarget t = go.GetComponent<ITarget>();
						if (t.EnabledToAttack == true)
						{
							t.EnabledToAttack = false;
						}
					}
					item.Duration = Mathf.Max(item.Duration, duration);
					return null;
				}
				else if (Stacks == 0)
				{
					return null;
				}
				Stacks--;
			}
		}
		

		OnKillStackBuff b = go.AddComponent<OnKillStackBuff>();
		b.Init(tB, buffType, duration, tag);
		return b;

	}
}
