/*
 * Animates a single-barrel rocket tower and applies its extra hit effects. Once the turret has
 * turned, the barrel recoils, a muzzle flash plays and the shared effects manager launches a
 * rocket. When the rocket arrives, the impact plays, the percent-of-HP debuff is applied and the
 * stored hit callback is reported. Module levels read when spawning ends set the percent, and each
 * level-up widens the first attacker's area range from its AOEDamageOnKill level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SingleRocketTowerVisual : TowerVisual
{
    [SerializeField] private GameObject rocketPrefab;
    [SerializeField] private float rocketSpeed = 20f;
    [SerializeField] private Transform barrel;
    private float cd;
    private Action<TowerBase,ITarget> OnAttackAction;
    private Action<float, float, Vector3, ITarget> OnAttackConnected;
    private float actualPercent = 0.2f;
    private float minActualPercent = 0.2f;
    private float modifier = 0.065f;
    private float AOEModifier = 0.075f;

    private void Awake()
    {
        base.Awake();
        MyBase.OnLevelUpEvent += LevelUp;
        MyBase.SpawnEndEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        MyBase.OnLevelUpEvent -= LevelUp;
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
            foreach (var comboMod in tb.comboMods)
            {
                var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);
                if (mod is AOEDamageOnKill)
                {
                    if (mod.level <= 5 && mod.level > 0)
                    {
                        // Grows the current range by 7.5% per level above 1: a range of 4 at level
                        // 3 becomes 4+4*0.075*2 = 4.6, and above level 5 the bonus stays at 30%.
                        tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange*AOEModifier * (mod.level - 1);
                    }
                    else if (mod.level > 5)
                    {
                        tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange*AOEModifier * 4;
                    }
                }
            }
        }
    }

    private void SetTowerData(TowerBase tb)
    {
        foreach (var comboMod in tb.comboMods)
        {
            var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);
            if (mod is PercentDamage)
            {
                if (mod.level <= 5 && mod.level > 0)
                {
                    // Level 3 gives 2*0.065+0.2 = 0.33; levels above 5 stay at 0.46.
                    actualPercent = (mod.level-1)*modifier+minActualPercent;
                }
                else if(mod.level > 5)
                {
                    actualPercent = 4*modifier+minActualPercent;
                }
            }
        }
        // Damage lands only when AddBuff returns a buff; at 0.33, a 300 HP target takes 99.
        OnAttackAction += delegate(TowerBase tower,ITarget target)
        {
            var debuff = Buff.AddBuff(target, tower, typeof(PercentDamage), float.MaxValue,1,
                BuffTag.PercentDamage,false);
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
        // Completing an unfinished turn releases any pending shot before the new turn starts.
        if (lookTweener != null && lookTweener.IsActive())
        {
            lookTweener.Complete();
        }
        LookAt(target.AttackPoint.position);
        cd = attacker.AttackDelay;
        // The rocket fires only after the turret has turned.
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
            this.OnAttackConnected = OnAttackConnected;

            yield return null;

            // Recoil: the barrel tips up 10 degrees and pulls back to z 0.35 over a sixth of the
            // delay, then returns over a quarter of it.
            barrel.DOLocalRotate(new Vector3(-10, 0, 0), cd/6, RotateMode.Fast).OnComplete(delegate()
            {
                barrel.DOLocalRotate(Vector3.zero, cd/4, RotateMode.Fast);
            });
            barrel.DOLocalMoveZ(0.35f, cd/6).OnComplete(delegate ()
            {
                barrel.DOLocalMoveZ(0.45f, cd/4);
            });
            
        
            EffectsVisualManager.Link.SetMuzzle(barrel.position, barrel.rotation,TowerType.Rocket,myElement,0);
            // The target is captured at launch, so the hit callback uses it even if mTarget
            // changes while the rocket is in flight.
            ITarget firedTarget = mTarget;
            EffectsVisualManager.Link.ShootProjectile(barrel.position, barrel.rotation, mTarget.AttackPoint,
                rocketSpeed,
                () => OnRocketHit(firedTarget), TowerType.Rocket, myElement,0);
        }
    }

    void OnRocketHit(ITarget target)
    {
        if (target != null)
        {
            EffectsVisualManager.Link.SetImpact(target.AttackPoint.position,Quaternion.identity,
                TowerType.Rocket,myElement, 0);
            OnAttackAction?.Invoke((TowerBase)MyBase,target);
        }
        // The hit is reported with no target even when the target is gone; ShowShoot sets this
        // callback before any rocket is launched.
        OnAttackConnected.Invoke(0, 1, Vector3.zero, null);
    }
}
