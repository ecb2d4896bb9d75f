/*
 * Drives a saw-launching tower's visuals and hit effects. It keeps one saw loaded at the attach
 * point and fires it once the turret has turned toward the target. On impact it deals
 * percent-of-HP damage, the regular hit, an area hit and a stun. Module levels read when spawning
 * ends set the percent, the critical multiplier and the stun length used by later hits. Saws come
 * from a pool that reuses inactive instances and grows by copying the element's prefab.
 * SetUpEffects must run before the first shot, because firing moves the loaded saw and the pool
 * copies the selected prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SawbladeV2TowerVisual : TowerVisual
{
    [SerializeField]
    private SawBladeV2Projectile[] sawPrefabs;
    [SerializeField] private float stunAOE;
    [SerializeField] private float percentAOEDamage;
    [SerializeField] private float stunDuration;
    /// <summary>
    /// Stun length actually applied, rebuilt from stunDuration plus StunOnHit bonuses on every
    /// SetTowerData call.
    /// </summary>
    private float realStun;

    /// <summary>
    /// Pool of spawned saws; an entry whose GameObject is inactive is free for reuse.
    /// </summary>
    private List<SawBladeV2Projectile> saws = new List<SawBladeV2Projectile>();
    [SerializeField]
    private Transform leftBorder;
    [SerializeField] private Transform rightBorder;
    [SerializeField] private Transform backBorder;
    private SawBladeV2Projectile selectedSaw;
    /// <summary>
    /// Saw already loaded and growing at the attach point, which the next ShowShoot fires.
    /// </summary>
    private SawBladeV2Projectile newShell;
    private Action<float, float, Vector3, ITarget> OnAttackConnected;
    /// <summary>
    /// Attack delay of the current shot; the launcher tweens and the reload scale-up are timed as
    /// fractions of it.
    /// </summary>
    private float cd;
    private Action<TowerBase, ITarget> OnAttackAction;
    /// <summary>
    /// Fraction of the target's current HP dealt by the PercentDamage effect; it keeps its last
    /// value if no PercentDamage module is found.
    /// </summary>
    private float actualPercent = 0.2f;
    private float minActualPercent = 0.2f;
    private float modifier = 0.065f;
    private float CriticleModifier = 2.0f;
    private float MinCritModifier = 2.0f;
    private float CriticleChance = 0.1f;

    private void Awake()
    {
        base.Awake();
        MyBase.SpawnEndEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        MyBase.SpawnEndEvent -= SpawnEndEvent;
    }


    private void SpawnEndEvent(IBaseControl control)
    {
        TowerBase tb = control as TowerBase;
        if (tb != null)
        {
            SetTowerData(tb);
        }
    }

    private void LevelUp(TowerBase tb)
    {
        if (tb != null)
        {
            SetTowerData(tb);
        }
    }

    /// <summary>
    /// Turns each combo module's level into tower values, pushes the crit values to the first
    /// attacker and hooks the percent-damage effect.
    /// </summary>
    private void SetTowerData(TowerBase tb)
    {
        realStun = stunDuration;
        foreach (var comboMod in tb.comboMods)
        {
            var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);
            if (mod is PercentDamage)
            {
                if (mod.level <= 5 && mod.level > 0)
                {
                    // Levels 1 to 5 scale linearly: level 3 gives 2*0.065+0.2 = 0.33 of current
                    // HP.
                    actualPercent = (mod.level-1)*modifier+minActualPercent;
                }
                else if(mod.level > 5)
                {
                    // Levels above 5 are capped at the level-5 value, 4*0.065+0.2 = 0.46.
                    actualPercent = 4*modifier+minActualPercent;
                }
            }
            if (mod is CriticalStrike)
            {
                if (mod.level <= 5 && mod.level > 0)
                {
                    // Level 3 gives 2*2.0*0.065+2.0 = 2.26 times damage; above level 5 the value
                    // is fixed at 2.52.
                    CriticleModifier = (mod.level-1) * MinCritModifier*modifier + MinCritModifier;
                }
                else if(mod.level > 5)
                {
                    CriticleModifier = 4 * MinCritModifier*modifier + MinCritModifier;
                }
            }

            if (mod is StunOnHit)
            {
                // Each StunOnHit level adds 10% of the base stun, up to 50%: a 2 s base at level 3
                // becomes 2+0.6 = 2.6 s.
                if (mod.level > 5)
                {
                    realStun += stunDuration * 0.5f;
                }
                else
                {
                    realStun += stunDuration * (mod.level * 0.1f);
                }
            }
        }
        (tb.MyAttackers[0] as ModuleAttacker).CritChance = CriticleChance;
        (tb.MyAttackers[0] as ModuleAttacker).CritMultiplier = CriticleModifier;
        OnAttackAction += delegate(TowerBase tower, ITarget target)
        {
            // Damage lands only when AddBuff returns a buff; with actualPercent 0.33, a target at
            // 300 HP takes 99.
            var debuff = Buff.AddBuff(target, tower, typeof(PercentDamage), float.MaxValue,1,
                BuffTag.None,false);
            if (debuff != null)
            {
                (target as UnitTarget).TakeDamage(target.HP * actualPercent, DamageType.NORMAL,tower.MyElement);
            }
        };
    }


    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        // Completing a running turn fires its completion handlers first, so a pending shot is
        // released before the new turn starts.
        if (lookTweener != null && lookTweener.IsActive())
        {
            lookTweener.Complete();
        }
        LookAt(target.AttackPoint.position);
        cd = attacker.AttackDelay;
        // The shot coroutine starts only once the turret has finished turning toward the target.
        lookTweener.onComplete += delegate()
        {
            StartCoroutine(ShowShoot(null, target, OnAttackConnected));
        };
    }

    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (mTarget != null)
        {
            Messenger<string, float>.Broadcast("Play_sound", "DP-116-STEELFINGER_shot_21", visibleStealth, MessengerMode.DONT_REQUIRE_LISTENER);
            this.OnAttackConnected = OnAttackConnected;
            
            // The loaded saw is fired and a fresh one is loaded at once, so the next attack has a
            // shell ready.
            var shell = newShell;
            shell.transform.parent = selectedSaw.transform.parent;
            newShell = GetFreeShell();
          
            yield return null;
            
            // The side walls swing open and the back plate slides out over a tenth of the delay,
            // then return over eight tenths, finishing before the next shot.
            leftBorder.DOLocalRotateQuaternion(new Quaternion(0f,-0.3f,0f,1f), cd/10).OnComplete(delegate()
            {
                leftBorder.DOLocalRotateQuaternion(new Quaternion(0f,0f,0f,1f), cd*8/10).SetEase(Ease.Linear);
            });
            rightBorder.DOLocalRotateQuaternion(new Quaternion(0f,0.3f,0f,1f), cd/10).OnComplete(delegate()
            {
                rightBorder.DOLocalRotateQuaternion(new Quaternion(0f,0f,0f,1f), cd*8/10).SetEase(Ease.Linear);
            });
            backBorder.DOLocalMoveZ(0.65f, cd/10).OnComplete(delegate()
            {
                backBorder.DOLocalMoveZ(0f, cd*8/10).SetEase(Ease.Linear);
            });
            shell.Init(mTarget,stunAOE,DoExplosionAndStun);

        }
    }

    /// <summary>
    /// Explosion callback given to the saw. The hit target gets percent damage, a full hit and a
    /// stun, then each attackable target on layer 9 within stunAOE gets a hit scaled by
    /// percentAOEDamage and a stun.
    /// </summary>
    private void DoExplosionAndStun(ITarget target,Vector3 expPosition)
    {
        Messenger<string, float>.Broadcast("Play_sound", "BloodExplosion", visibleStealth, MessengerMode.DONT_REQUIRE_LISTENER);
        if (target != null)
        {
            OnAttackAction?.Invoke((TowerBase)MyBase,target);
            OnAttackConnected?.Invoke(0, 1, Vector3.zero, target);
            AddStun(target);
        }
        Collider[] colliders = Physics.OverlapSphere(expPosition, stunAOE, 1 << 9, QueryTriggerInteraction.Ignore);
        foreach (var coll in colliders)
        {
            var temp = coll.GetComponent<ITarget>();
            if (temp != null && temp.EnabledToAttack)
            {
                OnAttackConnected?.Invoke(0, 1*percentAOEDamage, Vector3.zero, temp);
                AddStun(temp);
            }
        }
    }

    private void AddStun(ITarget t)
    {
        // Targets that can no longer be attacked get no stun.
        if(!t.EnabledToAttack)return;
        var mBuff = Buff.AddBuff(t, (TowerBase)MyBase, typeof(StunOnHit), realStun,0,BuffTag.Control,false);
        if (mBuff != null)
        {
            // Movement drops to 0.0001 of its speed while stunned and is divided back by the same
            // factor when the buff ends.
            mBuff.MyMovement.MoveSpeed *= 0.0001f;
            EffectsVisualManager.Link.AddStunVisual(t);
            mBuff.OnEnd += delegate()
            {
                EffectsVisualManager.Link.RemoveStunVisual(t);
                mBuff.MyMovement.MoveSpeed /= 0.0001f;
                // When the stun ends, a second Control buff with no type and the same length is
                // added with its last flag set to true.
                var mmBuff = Buff.AddBuff(t, (TowerBase)MyBase,null,realStun,0,BuffTag.Control,true);
            };
        }
    }

    /// <summary>
    /// Returns the first inactive pooled saw; when every saw is in use, it adds a copy of the
    /// element's prefab under asc.
    /// </summary>
    private SawBladeV2Projectile GetFreeShell()
    {
        foreach (var shell in saws)
        {
            if (!shell.gameObject.activeSelf)
            {
                return ReturnNewShell(shell);
            }
        }
        saws.Add(NGUITools.AddChild(asc.gameObject, selectedSaw.gameObject).GetComponent<SawBladeV2Projectile>());
        return ReturnNewShell(saws[saws.Count-1]);
    }

    /// <summary>
    /// Puts the saw back at the attach point at zero scale and reactivates it. It then grows to
    /// full size over cd/3 after a cd/2 wait, so with a 1.2 s delay it is full-sized after 1.0 s.
    /// </summary>
    private SawBladeV2Projectile ReturnNewShell(SawBladeV2Projectile proj)
    {
        proj.gameObject.transform.parent = asc;
        proj.gameObject.transform.localScale = Vector3.zero;
        proj.gameObject.transform.position = asc.position;
        proj.SetBladeActive();
        proj.gameObject.transform.DOScale(1, cd/3).SetEase(Ease.InExpo).SetDelay(cd/2);
        return proj;
    }

    protected override void SetUpEffects()
    {
        // The element value indexes sawPrefabs, so the array must follow the element order.
        selectedSaw = sawPrefabs[(int) myElement];
        newShell = GetFreeShell();

    }
}
