/*
 * Runs a tower placed on a drop area. Init or ReplaceInit copies the prototype, costs and bonus.
 * SetStats applies the drop-area bonus, pushes the per-level stats into each ModuleAttacker and
 * rebuilds the stability state. LevelUp records a chosen module and hands the upgrade to the
 * prototype. While the tower is unstable, each attack start drains Stability and Update restores
 * it; at zero the AI is switched off until Stability refills to MaxStability. SellTower and
 * DestroyTower disable the tower at once, and a coroutine destroys it after the delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class TowerBase : StaticBase
{
    public Collider col;
    public event Action<TowerBase> OnUpdateTower;
    public event Action<TowerBase, ITarget> OnAttackTower;
    public event Action<TowerBase> OnLevelUpEvent;
    public override event Action<IBaseControl> DieStartEvent;
    
    /// <summary>
    /// With StabilityMod 1, attacks whose AttackDelay values add up to 30 seconds drain 100
    /// stability points; a larger StabilityMod slows the drain.
    /// </summary>
    public const float STABLE_TIME = 30;
    /// <summary>
    /// Restore rates used by StabilityIncrease: 100/60 ≈ 1.67 points per second normally, and
    /// 100/15 ≈ 6.67 per second while Destabilized.
    /// </summary>
    private const float STABLE_RESTORE_TIME = 60;
    private const float UNSTABLE_RESTORE_TIME = 15;
    
    public ModulePrototypeInterLayer[] MyModes;
    public TowerType MyTowerType;
    public DropArea MyDropArea;
    public Action<float> OnTowerDestroy;
    public Action<float> AddEnergy;
    public Action<bool> SelectTowerAction;
    public int BuildCost;
    public int BaseLevelUpCost;
    public int BaseTotalCost;
    public bool isSpawned = false;
    private float _energy;

    [ExposeProperty]
    public float Energy
    {
        set
        {
            _energy = value;
            if (_energy > 1)
            {
                AddEnergyTogenerator();
            }
        }
        get { return _energy; }
    }

    public int SpendEnergy;
    /// <summary>
    /// Truncates SpendEnergy times sellPersent; with the default 0.7 and SpendEnergy 150 this gives
    /// 105. SetStats replaces sellPersent with stats.sellPercent.
    /// </summary>
    public int GetSellCost => (int)(SpendEnergy * sellPersent);
    public ElementType MyElement;
    public CurrentDropAreaBonus MyBonus;
    public Prototype MyPrototype;
    private float _stability;
    public float MaxStability;
    public bool Destabilized; 
    /// <summary>
    /// Reads MyAttackers[0], so the tower must have at least one attacker.
    /// </summary>
    public bool IsAura => MyAttackers[0] is AuraAttacker;
    public List<int> choosenMods = new List<int>();
    public List<ModulePrototypeInterLayer> comboMods = new List<ModulePrototypeInterLayer>();

    public List<int> lockModule = new List<int>();
    
    /// <summary>
    /// BaseTotalCost holds one entry per level, and level 1 uses index 0 in Init, so a three-entry
    /// array reaches its maximum at Level 3.
    /// </summary>
    public bool IsMaxLevel => MyPrototype.MyBasis.BaseTotalCost.Length == Level;

    private float sellPersent = .7f;

    /// <summary>
    /// Turns the tower off right away and removes its TowerClick, then destroys the GameObject
    /// after timeToDie. The collider is disabled and isSpawned is cleared so the tower no longer
    /// counts as live during the wait.
    /// </summary>
    public void SellTower(float timeToDie)
    {
        DisableAll();
        Object.Destroy(GetComponent<TowerClick>());
        OnTowerDestroy?.Invoke(timeToDie);
        StartCoroutine(KillEnumerator(timeToDie));
        if (col != null) col.enabled = false;
        isSpawned = false;
        DieStartEvent?.Invoke(this);
    }
    /// <summary>
    /// Same sequence as SellTower, except that the coroutine leaves the drop area occupied.
    /// </summary>
    public void DestroyTower(float timeToDestroy)
    {
        DisableAll();
        Object.Destroy(GetComponent<TowerClick>());
        OnTowerDestroy?.Invoke(timeToDestroy);
        StartCoroutine(KillEnumerator(timeToDestroy, false));
        if (col != null) col.enabled = false;
        isSpawned = false;
        DieStartEvent?.Invoke(this);
    }

    private void FreeDropArea()
    {
        // Marks the area free and clears its obstacle, then drops the reference so Update stops
        // snapping the tower to it.
        MyDropArea.Availiable = true;
        MyDropArea.SetObstacle(false);
        MyDropArea = null;
    }

    private void ApplyBuff(ref TowerStats stats)
    {
    }

    public void SelectTower(bool showSelect)
    {
        SelectTowerAction?.Invoke(showSelect);
    }

    private IEnumerator KillEnumerator(float timeToDie, bool shouldFreeDropArea = true)
    {
        yield return new WaitForSeconds(timeToDie);
        if (shouldFreeDropArea) FreeDropArea();
        Destroy(gameObject);
    }

    private void AddEnergyTogenerator()
    {

        // Both messages carry only the truncated whole part, for example 3 when _energy is 3.9.
        Messenger<float>.Broadcast("add_energy", (int)_energy, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<int>.Broadcast("add_energy_achiv", (int)_energy, MessengerMode.DONT_REQUIRE_LISTENER);
        
        AddEnergy?.Invoke((int)_energy);
        

        // Keeps the fractional remainder, so partial energy builds up across later sets instead of
        // being lost.
        _energy = _energy - (int)_energy;
    }

    public void Init(Prototype prot, DropArea dropArea, bool activate = true)
    {
        // Build cost, spent energy and total cost all start from the level-1 entry,
        // BaseTotalCost[0].
        _level = 1;
        MyBonus = dropArea.bonus;
        MyPrototype = prot;
        // A prototype without an element gets ElementType.None.
        MyElement = MyPrototype.MyElement == null ? ElementType.None : MyPrototype.MyElement.EType;
        SpendEnergy = prot.MyBasis.BaseTotalCost[0];
        BaseTotalCost = prot.MyBasis.BaseTotalCost[0];
        BuildCost = prot.MyBasis.BaseTotalCost[0];
        MyDropArea = dropArea;
        // Stats are applied before TowerBuild is broadcast, so listeners see a tower that already
        // has its level-1 values; with activate false the object's active state is left as it is.
        SetStats(MyPrototype.GetLevelStats(_level));
        Messenger<TowerBase, bool>.Broadcast("TowerBuild", this, true, MessengerMode.DONT_REQUIRE_LISTENER);
        if (activate) gameObject.SetActive(true);
    }

    /// <summary>
    /// Copies identity and cost fields from another tower without calling SetStats or copying
    /// Level. choosenMods is assigned by reference, so both towers share one list and a later Add
    /// through either shows up in both.
    /// </summary>
    public void ReplaceInit(TowerBase tB)
    {
        MyBonus = tB.MyBonus;
        MyPrototype = tB.MyPrototype;
        MyElement = MyPrototype.MyElement == null ? ElementType.None : MyPrototype.MyElement.EType;
        SpendEnergy = tB.SpendEnergy;
        BaseTotalCost = tB.BaseTotalCost;
        BuildCost = tB.BuildCost;
        MyDropArea = tB.MyDropArea;
        choosenMods = tB.choosenMods;
    }

    /// <summary>
    /// Не удалять!!!! Используется в анимации
    /// </summary>
    private IEnumerator DelayedActivation(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Refills Stability to the current MaxStability first. choosenMod is recorded only for 0 to 4,
    /// so -1 levels up with no module. cost is added to SpendEnergy before the prototype's
    /// LevelUpTower runs, and whatever TowerBase that call returns is passed back.
    /// </summary>
    public TowerBase LevelUp(int choosenMod = -1, int cost = 0)
    {
        Stability = MaxStability;
        if (choosenMod > -1 && choosenMod < 5)
        {
            choosenMods.Add(choosenMod);
        }

        SpendEnergy += cost;
        return MyPrototype.LevelUpTower(this, choosenMods);
    }

    public virtual void SetLevel(int level)
    {
        Level = level;
        OnLevelUpEvent?.Invoke(this);
    }

    public int GetUpgradeCostWithSelectedModule(int modnum)
    {
        // Works on a copy of choosenMods, so the candidate module is never stored. For example, a
        // prototype full cost of 300 with SpendEnergy 200 gives 100.
        List<int> modsist = new List<int>();
        
        modsist.AddRange(choosenMods);
        if (modnum != -1)
            modsist.Add(modnum);
        
        return MyPrototype.GetFullNewCost(Level, modsist) - SpendEnergy; 
    }

    /// <summary>
    /// The bonus is applied to the incoming stats before anything reads them.
    /// </summary>
    public virtual void SetStats(TowerStats stats)
    {
        ApplyDropZoneBonus(ref stats);
        // Every SetStats call drops the current subscribers of both events; stats.BaseBonus runs
        // after this clearing.
        OnUpdateTower = null;
        OnAttackTower = null;
        
        CountDisableMods = 0;
        IsStable = false;
        
        // Counts chosen modules whose IsModStable is false. A stable StableModule ends the scan
        // and marks the tower stable, even when unstable modules come after it in the list;
        // unstable modules found before it are still counted.
        for (int i = 0; i < choosenMods.Count; i++)
        {
            if (!MyPrototype.MyModes[choosenMods[i]].IsModStable)
            {
                CountDisableMods++;
            }
            else if (MyPrototype.MyModes[choosenMods[i]].module.GetType() == typeof(StableModule))
            {
                IsStable = true;
                break;
            }
        }

        if (CountDisableMods <= 0)
        {
            IsStable = true;
        }

        if (IsStable == false)
        {
            Destabilized = false;
            // Each unstable module beyond the first lowers the cap by 20, so one gives 100, two
            // give 80 and three give 60. Stability is reset to full and Destabilized is cleared; a
            // stable tower keeps its previous values.
            Stability = MaxStability = 100 - ((CountDisableMods - 1) * 20);
        }

        if (myAttackers != null && myAttackers.Length > 0 && myAttackers[0] != null)
        {
            // Stops at the shorter of the attackers and Damage. AtkSpeed and Range must have at
            // least as many entries as Damage, and so must AOE.
            for (int i = 0; i < myAttackers.Length && i < stats.Damage.Length; i++)
            {
                // Every attacker is expected to be a ModuleAttacker, because the cast result is
                // used without a null check.
                ModuleAttacker attacker = myAttackers[i] as ModuleAttacker;
            
                attacker.Damage = stats.Damage[i];
                attacker.BaseDamage = stats.Damage[i];
                attacker.AttackSpeed = stats.AtkSpeed[i];
                attacker.BaseAttackSpeed = stats.AtkSpeed[i];
                attacker.MaxRange = stats.Range[i];
                attacker.BaseRange = stats.Range[i];
                attacker.AOERange = stats.AOE[i];
                attacker.CritChance = stats.CriticalChance;
                attacker.CritMultiplier = stats.CriticalMultiler;
                attacker.MyElementType = stats.MyElementType;
                
                // Taking the maximum means view range only grows: a smaller range at a later level
                // leaves both values unchanged.
                MyAI.RangeOfView = Mathf.Max(stats.Range[i], MyAI.RangeOfView);
                RangeOfView = Mathf.Max(stats.Range[i], RangeOfView);

                if (stats.OnHit != null)
                {
                    // Each wrapper passes this tower as the first argument to the stats delegate.
                    // A delegate that is null on stats leaves the attacker's existing handler in
                    // place.
                    attacker.OnHit = (t, dmg, mod) =>
                    {
                        stats.OnHit(this, t, dmg, mod);
                    };
                }

                if (stats.OnHitBuff != null)
                {
                    attacker.OnHitBuff = (t, mod) => { stats.OnHitBuff(this, t, mod); };
                }

                if (stats.OnKill != null)
                {
                    attacker.OnKill = (t, mod) => { stats.OnKill(this, t, mod); };
                }

                if (stats.AOEOnKill != null)
                {
                    attacker.AOEOnKill = (t, mod1, mod2) => { stats.AOEOnKill(this, t, mod1, mod2); };
                }

                if (stats.AddAttacks != null)
                {
                    attacker.AddAttacks = (t, damage, delay, mod) => { stats.AddAttacks(this, t, damage, delay, mod); };
                }

                attacker.MyTowerBase = this;
            }
        }

        stats.BaseBonus?.Invoke(this);
        // Auras get 4; other towers get the first attacker's AttackSpeed divided by 4 and
        // truncated, so a speed of 10 gives 2.
        MaxDisableCounter = IsAura ? 4 : (int)(myAttackers[0].AttackSpeed / dopCounter);
        sellPersent = stats.sellPercent;
        BaseLevelUpCost = stats.BaseCost;
        MyModes = stats.modules;
    }
    #region StableVars

    public float Stability
    {
        // Clamps to the range 0 to MaxStability and acts only when the clamped value differs from
        // the stored one, so setting the same value twice raises no progress event. Progress is
        // reported as a fraction from 0 to 1, for example 50 of 80 gives 0.625. At 0 the tower
        // becomes Destabilized, its AI is turned off and a disable effect is shown. The AI comes
        // back only when stability climbs to MaxStability while Destabilized.
        set
        {
            if (_stability != Mathf.Clamp(value, 0, MaxStability))
            {
                _stability = Mathf.Clamp(value, 0, MaxStability);
                DisableProggresAction?.Invoke(_stability / MaxStability);
            
                if (_stability <= 0)
                {
                    Destabilized = true;
                    myAI.SetTurnedOn(false);
                    EffectsVisualManager.Link.ShowShortDisable(transform.position + transform.up * 100, 
                        transform.position);
                }
                if (_stability >= MaxStability && Destabilized)
                {
                    Destabilized = false;
                    myAI.SetTurnedOn(true);
                }
            }
        }
        get { return _stability; }
    }

    private int tmp;
    private Tweener reloadingTweener;
    private bool _isStable;
    private const int dopCounter = 4;
    private const float ProbabilityConst = 0.2f;
    private const int MinDisableCounter = 4;
    private int MaxDisableCounter = 10;
    private int DisableStep = 1;
    public float StabilityMod = 1;
    #endregion

    public bool IsStable
    {
        // Also true while TowerManager reports a consumable buff for this tower; the setter writes
        // only the stored flag.
        get { return _isStable || TowerManager.HasConsumableBuff(this); }
        set { _isStable = value; }
    }

    public Action<float> DisableProggresAction;

    public bool IsStabilizationNow { get; private set; }

    protected override void OnAttackStartEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        base.OnAttackStartEvent(attacker, point, target, OnAttackConnected);
        OnAttackTower?.Invoke(this, target);
        
        #region Stable

        // For example, AttackDelay 1 and StabilityMod 1 drain 1*100/30 ≈ 3.33 points per attack,
        // so about 30 attacks empty a full 100.
        if (IsStable == false)
        {
            Stability -= attacker.AttackDelay * 100 / (STABLE_TIME * StabilityMod);
        }
        #endregion
    }

    public void OnAttackTowerRelay(ITarget target)
    {
        OnAttackTower?.Invoke(this, target);
    }

    private void ApplyDropZoneBonus(ref TowerStats stats)
    {
        // One bonus type per tower is applied to every slot, for example Damage 50 with
        // DamageBonus 0.2 becomes 60. The loop runs over Damage's length for all three arrays.
        for (int i = 0; i < stats.Damage.Length; i++)
        {
            switch (MyBonus)
            {
                case CurrentDropAreaBonus.Damage:
                    stats.Damage[i] += stats.Damage[i] * ScriptableObjectDatabase.BonusData.DamageBonus;
                    break;
                case CurrentDropAreaBonus.Range:
                    stats.Range[i] += stats.Range[i] * ScriptableObjectDatabase.BonusData.RangeBonus;
                    break;
                case CurrentDropAreaBonus.Speed:
                    stats.AtkSpeed[i] += stats.AtkSpeed[i] * ScriptableObjectDatabase.BonusData.AtkSpeedBonus;
                    break;

                case CurrentDropAreaBonus.None:
                default:
                    break;
            }
        }
    }

    void Update()
    {
        // Snaps the tower back onto its drop area whenever the positions differ, then restores
        // stability on every frame, whether or not the tower is attacking.
        if (MyDropArea != null && MyDropArea.transform.position != transform.position)
        {
            transform.position = MyDropArea.transform.position;
        }

        StabilityIncrease();
    }

    public int CountDisableMods;

    private void StabilityIncrease()
    {
        if (Destabilized)
        {
            // The Stability setter clamps the result, so regeneration stops at MaxStability. At 60
            // frames per second the normal rate adds about 0.028 points per frame.
            Stability += (100 / UNSTABLE_RESTORE_TIME) * Time.deltaTime;
        }
        else
        {
            Stability += (100 / STABLE_RESTORE_TIME) * Time.deltaTime;
        }
    }

    private void FixedUpdate()
    {
        // Runs the per-tower update handlers at physics rate; SetStats removes handlers that were
        // attached earlier.
        OnUpdateTower?.Invoke(this);
    }

    private float DisableDuration;
    public const float ACTUAL_DISABLE_DURATION = 10f;
    
   
    private void KillReloadTweener()
    {
        // Kill(false) stops the tween without jumping it to its end state.
        if(reloadingTweener != null) 
            reloadingTweener.Kill(false);
    }

    public override void Start()
    {
        base.Start();
        IsStabilizationNow = false;
    }

    public override void SpawnEnd()
    {
        base.SpawnEnd();
        // Turns back on what SellTower and DestroyTower turn off: the collider and the isSpawned
        // flag.
        if (col != null) col.enabled = true;
        isSpawned = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        KillReloadTweener();
    }

    /// <summary>
    /// Does nothing; removal happens in KillEnumerator instead.
    /// </summary>
    public override void DieEnd()
    {
    }
}
