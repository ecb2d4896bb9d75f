/*
 * Computes a tower's stats from its basis, upgrades, level, activated modules and element, and
 * carries out level-ups. GetLevelStats applies these in a fixed order and sums each module kind
 * into delegates stored on TowerStats. LevelUpTower resolves the activated modules into a combo.
 * When the combo's tower type differs, it spawns the combo prefab in place of the old tower,
 * carries over consumable and stack-on-kill buffs and locks modules, then assigns costs, stats and
 * the next level. GetFullNewCost predicts the cost of such a level-up without building stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ModulePrototype;

[Serializable]
public class Prototype : MonoBehaviour
{
    /// <summary>
    /// MyUpgrades and MyUpgradeTypes are parallel lists: entry i of one pairs with entry i of the
    /// other, so both need the same length.
    /// </summary>
    public List<Upgrade> MyUpgrades = new List<Upgrade>();
    public List<UpgradeType> MyUpgradeTypes = new List<UpgradeType>();
    public Basis MyBasis;
    public Element MyElement;
    public string PrototypeId;
    public ModulePrototypeInterLayer[] MyModes;
    private bool isNewCombo;
    /// <summary>
    /// A prototype without a basis counts as closed.
    /// </summary>
    public bool IsClosed
    {
        get
        {
            return MyBasis == null;
        }
    }

    /// <summary>
    /// A dual basis gives two entries per stat array and any other basis gives one. A null basis
    /// leaves the arrays unset.
    /// </summary>
    private void ApplyStartStats(TowerStats stats, Basis basis)
    {
        if (basis is DualBasis)
        {
            stats.Damage = new float[] { basis.BaseDamage, (basis as DualBasis).SecondaryBaseDamage };
            stats.Range = new float[] { basis.BaseRange, (basis as DualBasis).SecondaryBaseRange };
            stats.AtkSpeed = new float[] { basis.BaseAttackSpeed, (basis as DualBasis).SecondaryBaseAttackSpeed };
            stats.AOE = new float[] { basis.BaseAOE, (basis as DualBasis).SecondaryBaseAOE };
        }
        else if (basis != null)
        {
            stats.Damage = new float[] { basis.BaseDamage };
            stats.Range = new float[] { basis.BaseRange };
            stats.AtkSpeed = new float[] { basis.BaseAttackSpeed };
            stats.AOE = new float[] { basis.BaseAOE };
        }
    }

    private void ApplyUpgrades(TowerStats stats)
    {
        // Bonuses compound, so two 0.1 damage upgrades turn 50 into 50·1.1·1.1 = 60.5. AOE is not
        // changed here.
        for (int i = 0; i < MyUpgrades.Count; i++)
        {
            for (int j = 0; j < stats.Damage.Length; j++)
            {
                stats.Damage[j] *= 1 + MyUpgrades[i].DamageBonus(MyUpgradeTypes[i]);
                stats.Range[j] *= 1 + MyUpgrades[i].RangeBonus(MyUpgradeTypes[i]);
                stats.AtkSpeed[j] *= 1 + MyUpgrades[i].AtkSpeedBonus(MyUpgradeTypes[i]);
            }
        }
    }

    private void ApplyTowerLevelToStats(TowerStats stats, int level, Basis basis)
    {
        // level indexes the basis multiplier arrays directly, so each array must be longer than
        // the highest level used.
        for (int j = 0; j < stats.Damage.Length; j++)
        {
            stats.Damage[j] *= basis.BaseDmgInc[level];
            stats.Range[j] *= basis.BaseRangeInc[level];
            stats.AtkSpeed[j] *= basis.BaseASInc[level];
        }
    }

    public TowerBase LevelUpTower(TowerBase tB, List<int> ActivatedModesIds)
    {
		// A level-up on a tower whose AI is disabled is broadcast as an achievement event.
		if (!tB.MyAI.Enabled)
		{
            Messenger.Broadcast("level_up_disable_tower_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        List<ModulePrototypeInterLayer> list = new List<ModulePrototypeInterLayer>();
        List<ModulePrototypeInterLayer> list2 = new List<ModulePrototypeInterLayer>();
        if (ActivatedModesIds != null)
        {
            // Each activated id must index MyModes, and an id past its end throws.
            for (int i = 0; i < ActivatedModesIds.Count; i++)
            {
                if (MyModes.Length > ActivatedModesIds[i])
                {
                    list.Add(MyModes[ActivatedModesIds[i]]);
                }
                else
                {
                    throw new IndexOutOfRangeException("Should never happen for");
                }
            }
        }
        Combo combo = ComboResolver.Link.ResolveCombo(list);
        // Moves every combo module from list to list2 by matching entry type. Afterwards list
        // keeps only the modules that feed the stats, and list2 holds the modules consumed by the
        // combo.
        foreach (var item in combo.Modules)
        {
            int num = list.FindIndex((p) => p.GetType() == item.GetType());
            if (num != -1)
            {
                list2.Add(list[num]);
                list.RemoveAt(num);
            }
            else
            {
                throw new Exception("Should never happen foreach");
            }
        }
        isNewCombo = false;

        // A different tower type replaces the tower object, while the same type only raises the
        // existing tower's level.
        if (combo.MyTowerType != tB.MyTowerType)
        {
            isNewCombo = true;
            Messenger<TowerType>.Broadcast("build_new_combo_achiv", combo.MyTowerType, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<string>.Broadcast("encyclopedia_new_tower", combo.MyTowerType.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);

            TowerBase towerBase = UnityEngine.Object.Instantiate(combo.Prefab, tB.MyDropArea.transform.position, tB.MyDropArea.transform.rotation).GetComponent<TowerBase>();
            // The new tower stays inactive while it is parented and initialised from the old one,
            // and is activated only afterwards.
            towerBase.gameObject.SetActive(false);
            towerBase.transform.SetParent(tB.transform.parent);
            towerBase.ReplaceInit(tB);
            towerBase.gameObject.SetActive(true);
            // Consumable buffs on the old tower are added again to the new one through
            // TowerManager.
            foreach (Buff item2 in tB.GetComponentsInChildren<Buff>())
            {
                if (item2.BuffType == typeof(ConsumableBuffButton))
                {
                    Debug.LogError("has consumable");
                    TowerManager.AddConsumableBuff(towerBase);
                }
                // Each stack-on-kill buff is recreated on the new tower with infinite duration and
                // the old Value and Percentage. Its bonus is applied now and again on every
                // level-up event, and is removed together with the handler when the buff ends. For
                // example, BaseRange 10, Percentage 0.05 and Value 3 add 1.5 range per attacker.
                if (item2.BuffType == typeof(RangeStackOnKill))
				{
                    OnKillStackBuff buff = OnKillStackBuff.AddBuff(towerBase, towerBase, typeof(RangeStackOnKill), float.PositiveInfinity);
                    buff.Value = item2.Value;
                    buff.Percentage = (item2 as OnKillStackBuff).Percentage;
                    Action<TowerBase> del = delegate (TowerBase _)
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].MaxRange += buff.MyBase.MyAttackers[k].BaseRange * buff.Percentage * buff.Value;
                        }
                    };
                    (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                    buff.OnEnd += delegate
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].MaxRange -= buff.MyBase.MyAttackers[k].BaseRange * buff.Percentage * buff.Value;
                        }
                        (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                    };
                    for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                    {
                        buff.MyBase.MyAttackers[k].MaxRange += buff.MyBase.MyAttackers[k].BaseRange * buff.Percentage * buff.Value;
                    }
                }
                if (item2.BuffType == typeof(DamageStackOnKill))
                {
                    OnKillStackBuff buff = OnKillStackBuff.AddBuff(towerBase, towerBase, typeof(DamageStackOnKill), float.PositiveInfinity);
                    buff.Value = item2.Value;
                    buff.Percentage = (item2 as OnKillStackBuff).Percentage;
                    Action<TowerBase> del = delegate (TowerBase _)
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].Damage += buff.MyBase.MyAttackers[k].BaseDamage * buff.Percentage * buff.Value;
                        }
                    };
                    (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                    buff.OnEnd += delegate
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].Damage -= buff.MyBase.MyAttackers[k].BaseDamage * buff.Percentage * buff.Value;
                        }
                        (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                    };
                    for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                    {
                        buff.MyBase.MyAttackers[k].Damage += buff.MyBase.MyAttackers[k].BaseDamage * buff.Percentage * buff.Value;
                    }
                }
                if (item2.BuffType == typeof(SpeedStackOnKill))
                {
                    OnKillStackBuff buff = OnKillStackBuff.AddBuff(towerBase, towerBase, typeof(SpeedStackOnKill), float.PositiveInfinity);
                    buff.Value = item2.Value;
                    buff.Percentage = (item2 as OnKillStackBuff).Percentage;
                    Action<TowerBase> del = delegate (TowerBase _)
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].AttackSpeed += buff.MyBase.MyAttackers[k].BaseAttackSpeed * buff.Percentage * buff.Value;
                        }
                    };
                    (buff.MyBase as TowerBase).OnLevelUpEvent += del;
                    buff.OnEnd += delegate
                    {
                        for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                        {
                            buff.MyBase.MyAttackers[k].AttackSpeed -= buff.MyBase.MyAttackers[k].BaseAttackSpeed * buff.Percentage * buff.Value;
                        }
                        (buff.MyBase as TowerBase).OnLevelUpEvent -= del;
                    };
                    for (int k = 0; k < buff.MyBase.MyAttackers.Length; k++)
                    {
                        buff.MyBase.MyAttackers[k].AttackSpeed += buff.MyBase.MyAttackers[k].BaseAttackSpeed * buff.Percentage * buff.Value;
                    }
                }
            }
            // The old tower is passed to DestroyTower with 1f, and tB then refers to the new
            // tower, so the rest of the method updates it.
            tB.DestroyTower(1f);
            towerBase.Level = tB.Level;
            tB = towerBase;
            towerBase.lockModule.Clear();
            // Locks every MyModes index whose sprite name matches one of the combo's lock modules.
            for (int i = 0; i < MyModes.Length; i++)
            {
                foreach (ModulePrototype item3 in combo.LockModules)
                {
                    if (item3.SpriteName == MyModes[i].SpriteName)
                    {
                        towerBase.lockModule.Add(i);
                    }
                }
            }
            // The combo's own modules are stored on the new tower as a separate list.
            towerBase.comboMods = new List<ModulePrototypeInterLayer>(list2);
        }
        tB.MyTowerType = combo.MyTowerType;
        // Costs are read at the current level before it is raised. Stats are built for level + 1
        // before SetLevel applies that level.
        tB.BaseTotalCost += combo.TowerBasis.BaseTotalCost[tB.Level];
        tB.BaseLevelUpCost = combo.TowerBasis.BaseTotalCost[tB.Level];
        tB.SetStats(GetLevelStats(tB.Level + 1, list, combo.TowerBasis));
        tB.SetLevel(tB.Level + 1);
        if (isNewCombo)
        {
            Messenger<TowerBase, bool>.Broadcast("TowerBuild", tB, false, MessengerMode.DONT_REQUIRE_LISTENER);
            EffectsVisualManager.Link.ShowText(tB.gameObject, TowerMessage.Combo);
        }
        else
        {
            EffectsVisualManager.Link.ShowText(tB.gameObject, TowerMessage.LevelUp);
        }
        return tB;
    }
    /// <summary>
    /// Coroutine helper that waits the given number of seconds, then runs task.
    /// </summary>
    private IEnumerator ExecuteAfterTime(float time, Action task)
    {
        yield return new WaitForSeconds(time);
        task();
    }
    /// <summary>
    /// A null basis falls back to MyBasis. Order matters: base stats, upgrades and level
    /// multipliers come first, and LevelUpModules may rewrite list by ref before any sums are
    /// taken.
    /// </summary>
    public TowerStats GetLevelStats(int level, List<ModulePrototypeInterLayer> list, Basis basis = null)
    {
        if (basis == null)
        {
            basis = MyBasis;
        }
        TowerStats towerStats = new TowerStats();
        ApplyStartStats(towerStats, basis);
        ApplyUpgrades(towerStats);
        ApplyTowerLevelToStats(towerStats, level, basis);
        LevelUp.LevelUpModules(ref list);
        towerStats.OnHit = OnHitModule.SumEffects(list.ToArray());
        towerStats.OnHitBuff = OnHitBuffModule.SumEffects(list.ToArray());
        towerStats.BaseBonus = BaseBonusModule.SumEffects(list.ToArray());
        towerStats.OnKill = OnKillModule.SumEffects(list.ToArray());
        towerStats.AOEOnKill = AOEOnKillModule.SumEffects(list.ToArray());
        // AddAttacks receives the delegates summed just above, so extra attacks trigger the same
        // hit, buff and kill effects as normal hits.
        towerStats.AddAttacks = AddAttacksModule.SumEffects(list.ToArray(), towerStats.OnHit, towerStats.OnHitBuff, towerStats.OnKill, towerStats.AOEOnKill);

        // Beyond the end of the cost table, Cost and BaseCost stay 0.
        if (basis.BaseTotalCost.Length > level)
        {
            towerStats.Cost = basis.BaseTotalCost[level];
            towerStats.BaseCost = basis.BaseTotalCost[level];
        }
        ApplyDefaultBonus(list.ToArray(), towerStats);
        // Module surcharges are computed from BaseCost, not from the running Cost.
        towerStats.Cost += GetAdditionalCost(list.ToArray(), towerStats.BaseCost);
        StaticBonusModule.SumEffects(list.ToArray())?.Invoke(towerStats);
        // The element is applied last, so its multipliers scale the cost and the stats already
        // adjusted by modules.
        ApplyElement(towerStats);
        towerStats.modules = list.ToArray();
        return towerStats;
    }
    /// <summary>
    /// Maps activated ids to MyModes entries and passes them to the list overload.
    /// </summary>
    public TowerStats GetLevelStats(int level, List<int> ActivatedModes = null, Basis basis = null)
    {
        List<ModulePrototypeInterLayer> list = new List<ModulePrototypeInterLayer>();
        if (ActivatedModes != null)
        {
            for (int j = 0; j < ActivatedModes.Count; j++)
            {
                list.Add(MyModes[ActivatedModes[j]]);
            }
        }
        return GetLevelStats(level, list, basis);
    }
    public int GetBaseCost()
    {
        // Takes the level-0 cost, scales it by the element and truncates it: 100 with CostBonus
        // 0.5 gives 150.
        return (int)(MyBasis.BaseTotalCost[0] * (1 + MyElement.CostBonus));
    }
    void ApplyElement(TowerStats result)
    {
        // The int cast truncates, so a Cost of 105 with CostBonus 0.5 gives 157.5, stored as 157.
        result.Cost = (int)(result.Cost * (1 + MyElement.CostBonus));
        for (int j = 0; j < result.Damage.Length; j++)
        {
            result.Damage[j] *= 1 + MyElement.DamageBonus;
            result.AtkSpeed[j] *= 1 + MyElement.AtkSpeedBonus;
            result.Range[j] *= 1 + MyElement.RangeBonus;
            result.AOE[j] *= 1 + MyElement.AOEBonus;
        }
        result.MyElementType = MyElement.EType;
    }

    /// <summary>
    /// Predicts the cost of reaching the given level with these modules. The result is the combo's
    /// base cost plus surcharges from the non-combo modules, adjusted by static bonuses and then
    /// the element.
    /// </summary>
    internal int GetFullNewCost(int level, List<int> activatedModesIds)
    {
        List<ModulePrototypeInterLayer> modes = new List<ModulePrototypeInterLayer>();
        if (activatedModesIds != null)
        {
            for (int i = 0; i < activatedModesIds.Count; i++)
            {
                modes.Add(MyModes[activatedModesIds[i]]);
            }
        }

        Combo combo = ComboResolver.Link.ResolveCombo(modes);
        foreach (var item in combo.Modules)
        {
            // If a combo module is absent from modes, FindIndex returns -1 and RemoveAt throws.
            modes.RemoveAt(modes.FindIndex((p) => p.GetType() == item.GetType()));
        }

        int newCost = combo.TowerBasis.BaseTotalCost[level];
        int baseCost = combo.TowerBasis.BaseTotalCost[level];

        newCost += ModulePrototype.GetAdditionalCost(modes.ToArray(), baseCost);

        // One-element arrays give StaticBonusModule and ApplyElement something to scale, and only
        // Cost is returned.
        TowerStats result = new TowerStats()
        {
            Damage = new float[1],
            AtkSpeed = new float[1],
            Range = new float[1],
            AOE = new float[1],
            Cost = newCost
            
        };
        StaticBonusModule.SumEffects(modes.ToArray())?.Invoke(result);

        ApplyElement(result);

        return result.Cost;
    }
}

/// <summary>
/// Holds one tower configuration. Stat arrays have one entry per attack, two for a dual basis, and
/// sellPercent defaults to 0.7.
/// </summary>
public class TowerStats
{
    public int Cost, BaseCost;
    public float[] Damage, Range, AtkSpeed, AOE;
    public float CriticalChance, CriticalMultiler, sellPercent = 0.7f;
    public ElementType MyElementType;
    public Action<TowerBase, ITarget, float, float> OnHit;
    public Action<TowerBase, ITarget, float> OnHitBuff;
    public Action<TowerBase> BaseBonus;
    public Action<TowerBase, ITarget, float> OnKill;
    public Action<TowerBase, ITarget, float, float> AOEOnKill;
    public Action<TowerBase, ITarget, float, float, float> AddAttacks;
    public ModulePrototypeInterLayer[] modules;
    public Combo MyCombo;
}
