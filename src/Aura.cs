/*
 * Buffs nearby towers on a timer. When myBase raises its level-up or spawn-end event, the bonus
 * fields and the number of towers per cast are rebuilt from that tower's combo modules and chosen
 * modules. Once the duration cooldown has passed, FixedUpdate applies an aura buff to up to that
 * many non-aura towers seen by the watcher. Each buff adds to the target's attacker stats and
 * registers an end callback that subtracts the stored amounts. Every cast also lowers the tower's
 * Stability and broadcasts a sound message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Aura : MonoBehaviour
{
    [SerializeField]
    private float AuraRange;

    [SerializeField]
    private float ChanceDeactivation;

    public float DamageBonus;
    public float RangeBonus;
    public float SpeedBonus;
    public float AOEBonus;

    public AuraType AuraType;

    public event Action CastBuff;

    [SerializeField]
    private TowerBase towerBase;

    [SerializeField]
    private SimpleWatcher watcher;
    
    [SerializeField]
    private TowerBase myBase;
    /// <summary>
    /// These per-level increments apply to chosen modules: a level 4 DamageUp module adds 4 × 0.005
    /// = 0.02 to DamageBonus.
    /// </summary>
    private float DamageBonusPerModule = 0.005f;
    private float SpeedBonusPerModule = 0.005f;
    private float RangeBonusPerModule = 0.005f;

    public const float duration = 5f;
    private bool swichChange = false;

    private static Dictionary<string, int> aqm;

    void Awake()
    {
        // OnDestroy removes these same handlers; myBase must be assigned before Awake runs, or
        // these lines throw.
        myBase.OnLevelUpEvent += LevelUp;
        myBase.SpawnEndEvent += SpawnEndEvent;
    }

    void SpawnEndEvent(IBaseControl control)
    {
        TowerBase tb = control as TowerBase;
        if (tb != null)
            ApplyBonuses(tb);
    }

    private void LevelUp(TowerBase tb)
    {
        if (tb != null)
        {
            ApplyBonuses(tb);
        }
    }

    /// <summary>
    /// Every bonus is reset to zero first, so repeated level-ups recompute the values rather than
    /// stacking earlier results.
    /// </summary>
    private void ApplyBonuses(TowerBase tb)
    {
        // Sets how many towers one cast may buff: a level 3 tower gets 2. At level 1 the count is
        // 0, so FixedUpdate's loop breaks before buffing anything.
        countTowers = tb.Level - 1;
        DamageBonus = 0f;
        RangeBonus = 0f;
        SpeedBonus = 0f;

        AOEBonus = 0f;

        // Combo modules assign their bonus rather than add it, and the loop stops at the first
        // AuraModule. Only modules up to and including that one count, and its AuraType selects
        // the buff that AddAura applies.
        foreach (ModulePrototypeInterLayer module in tb.comboMods)
        {
            ModulePrototype modpr = ScriptableObjectDatabase.GetModuleS(module.SpriteName, module.level);
            if (modpr is DamageAura)
                DamageBonus = modpr.TowerDamageBonus;
            else if (modpr is RangeAura)
                RangeBonus = modpr.TowerRangeBonus;
            else if (modpr is SpeedAura)
                SpeedBonus = modpr.TowerAtkSpeedBonus;
            
            if (modpr is AuraModule)
            {
                AuraType = (modpr as AuraModule).AuraType;
                break;
            }
        }
        

        // choosenMods holds indices into MyPrototype.MyModes; names outside the three groups below
        // fall to default and add nothing.
        foreach (int module in tb.choosenMods)
        {
            var mod = tb.MyPrototype.MyModes[module];
            switch (mod.SpriteName)
            {
                case "DamageUp":
                case "DamageUpUnstable":
                case "PercentDamage":
                case "PercentDamageUnstable":
                case "DesolatorOnHit":
                case "DesolatorOnHitUnstable":
                case "DamageFromEnergy":
                case "DamageFromEnergyUnstable":
                case "CriticalStrike":
                case "CriticalStrikeUnstable":
                case "Charge":
                case "ChargeUnstable":
                case "ChainAttack":
                case "ChainAttackUnstable":
                case "DamageHeatUp":
                case "DamageHeatUpUnstable":
                case "DamageStackOnKill":
                case "damage":
                    DamageBonus += mod.level * DamageBonusPerModule;
                    break;
                case "AttackSpeedUp":
                case "AttackSpeedUpUnstable":
                case "AttackSpeedHeatUp":
                case "AttackSpeedHeatUpUnstable":
                case "SpeedStackOnKill":
                case "speed":
                    SpeedBonus += mod.level * SpeedBonusPerModule;
                    break;
                case "RangeUp":
                case "RangeUpUnstable":
                case "RangeHeatUp":
                case "RangeHeatUpUnstable":
                case "RangeStackOnKill":
                case "range":
                    RangeBonus += mod.level * RangeBonusPerModule;
                    break;
                default:
                    break;
            }
        }
    }

    void OnDestroy()
    {
        myBase.OnLevelUpEvent -= LevelUp;
        myBase.SpawnEndEvent -= SpawnEndEvent;
        // Clears the watcher's tracked units together with the event handlers when the aura goes
        // away.
        watcher.Clear();
    }

    /// <summary>
    /// The watcher's collider must be a CapsuleCollider; otherwise the as-cast yields null and
    /// reading radius throws.
    /// </summary>
    public float GetRange => (watcher.MyCollider as CapsuleCollider).radius;
    
    /// <summary>
    /// Starts at 1 and is replaced by Level − 1 on the first ApplyBonuses.
    /// </summary>
    private int countTowers = 1;

    private void FixedUpdate()
    {
        if (towerBase.isSpawned && towerBase.MyAI.Enabled && AuraIsReady)
        {
            // The cooldown restarts before IsWork is checked, so a cast skipped there still waits
            // another full duration.
            saveTime = Time.time + duration;
            if (!IsWork()) return;

            // LastCount counts only towers that actually received a buff. Units that are not
            // towers, aura towers and failed AddAura calls are skipped without using up the cap.
            LastCount = 0;
            CastBuff?.Invoke();
            foreach (IBaseControl tower in watcher.units)
            {
                if (LastCount >= countTowers) break;

                if (tower is TowerBase && !(tower as TowerBase).IsAura && AddAura((TowerBase)tower))
                    LastCount++;
            }
            // The Stability cost is paid on every cast that passes IsWork, even when no tower was
            // buffed.
            towerBase.Stability -= 16.666666f;

            Messenger<string, float>.Broadcast("Play_sound", "aura01", 1f, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    private bool IsWork()
    {
        if (towerBase.IsStable || towerBase.MyAI.Enabled) return true;
        return false;
    }

    private bool AuraIsReady => Time.time > saveTime;

    public bool IsEnable => towerBase.isSpawned && towerBase.MyAI.Enabled;

    /// <summary>
    /// Returns true only when a buff object was created and the target has at least one attacker.
    /// An AuraType outside the three cases leaves mBuff null and returns false.
    /// </summary>
    private bool AddAura(TowerBase twBase)
    {
        AuraBuff mBuff = null;

        switch (AuraType)
        {
            case AuraType.DamageAura:
                mBuff = AuraBuff.AddBuff(twBase.gameObject, null, this.GetType(), duration, this, 1, BuffTag.DamageAura, true, true);
                break;
            case AuraType.SpeedAura:
                mBuff = AuraBuff.AddBuff(twBase.gameObject, null, this.GetType(), duration, this, 1, BuffTag.SpeedAura, true, true);
                break;
            case AuraType.RangeAura:
                mBuff = AuraBuff.AddBuff(twBase.gameObject, null, this.GetType(), duration, this, 1, BuffTag.RangeAura, true, true);
                break;
        }

        if (mBuff != null)
        {
            if (twBase.MyAttackers.Length > 0)
            {
                var oldBonusDamage = new float[twBase.MyAttackers.Length];
                var oldBonusRange = new float[twBase.MyAttackers.Length];
                var oldBonusSpeed = new float[twBase.MyAttackers.Length];
                var oldBonusAOE = new float[twBase.MyAttackers.Length];

                // Each attacker gains base stat × buff fraction: with BaseDamage 100 and
                // mBuff.damage 0.1, Damage rises by 10. AOE scales the current AOERange rather
                // than a base value.
                for (int i = 0; i < twBase.MyAttackers.Length; i++)
                {
                    oldBonusDamage[i] = twBase.MyAttackers[i].BaseDamage * mBuff.damage;
                    oldBonusRange[i] = twBase.MyAttackers[i].BaseRange * mBuff.range;
                    oldBonusSpeed[i] = twBase.MyAttackers[i].BaseAttackSpeed * mBuff.speeed;
                    oldBonusAOE[i] = twBase.MyAttackers[i].AOERange * mBuff.aoe;
                    twBase.MyAttackers[i].Damage += oldBonusDamage[i];
                    twBase.MyAttackers[i].MaxRange += oldBonusRange[i];
                    twBase.MyAttackers[i].AttackSpeed += oldBonusSpeed[i];
                    twBase.MyAttackers[i].AOERange += oldBonusAOE[i];
                }

                // Both closures below capture these arrays. The end callback therefore subtracts
                // whatever the arrays hold when the buff ends, including values rewritten here on
                // a level-up.
                Action<TowerBase> remove =
                    _ =>
                    {
                        for (int i = 0; i < twBase.MyAttackers.Length; i++)
                        {
                            oldBonusDamage[i] = twBase.MyAttackers[i].BaseDamage * mBuff.damage;
                            oldBonusRange[i] = twBase.MyAttackers[i].BaseRange * mBuff.range;
                            oldBonusSpeed[i] = twBase.MyAttackers[i].BaseAttackSpeed * mBuff.speeed;
                            oldBonusAOE[i] = twBase.MyAttackers[i].AOERange * mBuff.aoe;
                            twBase.MyAttackers[i].Damage += oldBonusDamage[i];
                            twBase.MyAttackers[i].MaxRange += oldBonusRange[i];
                            twBase.MyAttackers[i].AttackSpeed += oldBonusSpeed[i];
                            twBase.MyAttackers[i].AOERange += oldBonusAOE[i];
                        }
                    };

                twBase.OnLevelUpEvent += remove;
                
                // Takes the stored amounts back off each attacker and detaches the level-up
                // handler so it does not outlive the buff.
                mBuff.OnEnd +=
                    () =>
                    {
                        for (int i = 0; i < twBase.MyAttackers.Length; i++)
                        {
                            twBase.MyAttackers[i].Damage -= oldBonusDamage[i];
                            twBase.MyAttackers[i].MaxRange -= oldBonusRange[i];
                            twBase.MyAttackers[i].AttackSpeed -= oldBonusSpeed[i];
                            twBase.MyAttackers[i].AOERange -= oldBonusAOE[i];
                        }
                        twBase.OnLevelUpEvent -= remove;
                    };

                // Draws the aura ball from the casting tower to the buffed one, using the caster's
                // element.
                EffectsVisualManager.Link.ShowAuraBall(towerBase.GlobalPosition, twBase.GlobalPosition,
                    towerBase.MyElement);

                return true;
            }

            return false;
        }
        return false;
    }

    private int LastCount = 0;
    /// <summary>
    /// Starting at 0 lets the first cast happen as soon as Time.time passes zero and the tower is
    /// spawned with its AI enabled.
    /// </summary>
    float saveTime = 0;
}
