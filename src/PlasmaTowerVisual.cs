/*
 * Fires plasma shots from a turret. An attack event turns the turret toward the target, and when
 * that turn ends, Shoot plays a recoil on movingPart and MoveTower and asks EffectsVisualManager
 * for a projectile. On arrival, OnPlasmaHit runs the attack callback at the aimed position and
 * shows an impact. Level-up events re-run SetTowerData for the attack speed and damage bonuses.
 */
using DG.Tweening;
using UnityEngine;

public class PlasmaTowerVisual : TowerVisual
{
    #region Serialize fields
    
    [SerializeField]
    private Transform movingPart;

    [SerializeField]
    private float projectileSpeed = 15;
    #endregion

    #region Private fields

    private float cd;
    private Vector3 posT;
	
    #endregion

    #region Unity events

    private void Awake()
    {
        base.Awake();
        MyBase.OnLevelUpEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        MyBase.OnLevelUpEvent -= SpawnEndEvent;
    }

    #endregion

    #region Methods

    private void SpawnEndEvent(IBaseControl control)
    {
        if (control is TowerBase tb && tb != null)
            SetTowerData(tb);
    }

    private void SetTowerData(TowerBase tb)
    {
        var damageFearLvl = 0;
        foreach (var mod in tb.comboMods)
        {
            var modul = ScriptableObjectDatabase.GetModuleS(mod.SpriteName, mod.level);
            if (modul is AttackSpeedUp)
            {
                // Each AttackSpeedUp module adds 7.5 percent of BaseAttackSpeed per level above 1,
                // so level 3 adds 15 percent and level 1 adds nothing.
                tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * ((modul.level - 1) * 0.075f);
            }

            if (modul is DamageUp || modul is Fear || modul is EnergyOnHit)
            {
                damageFearLvl += modul.level;
            }
        }
        // DamageUp, Fear and EnergyOnHit levels are summed, and each level above 3 adds 7.5
        // percent of BaseDamage. A sum of 5 adds 15 percent, and a sum below 3 lowers Damage.
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((damageFearLvl - 3) * 0.075f);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        if (lookTweener != null && lookTweener.IsActive())
            lookTweener.Complete();
        LookAt(target.AttackPoint.position, true);
        cd = attacker.AttackDelay;
        // The shot is added to the lookTweener left by LookAt, so it fires when this turn ends,
        // with this attack's target and callback.
        lookTweener.onComplete += () =>
        {
            Shoot(target, OnAttackConnected);
        };
    }

    private void Shoot(ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        // Each recoil phase lasts at most half of cd. With cd 0.4, the first move takes 0.1 s and
        // the return takes 0.2 s.
        movingPart.DOLocalMoveZ(1, Mathf.Min(0.1f,cd / 2)).OnComplete(()=>
        {
            movingPart.DOLocalMoveZ(1.8f, Mathf.Min(0.3f, cd / 2));
        });
        
        Messenger<string, float>.Broadcast("Play_sound", "mystic_explosion_small3", 0.9f, MessengerMode.DONT_REQUIRE_LISTENER);

        MoveTower.DOLocalMove(-MoveTower.transform.forward * 0.1f, Mathf.Min(0.1f,cd / 2)).
            OnComplete(()=>
            {
                MoveTower.DOLocalMove(Vector3.zero, Mathf.Min(0.3f, cd / 2));
            });

        if(target != null)
        {
            // The destination is copied at firing time, so the projectile and the hit use where
            // the target was then, even if it moves.
            var destPosition = target.AttackPoint.position;
            EffectsVisualManager.Link.ShootProjectile(asc.position, asc.rotation, destPosition,
                projectileSpeed, () => { OnPlasmaHit(destPosition, OnAttackConnected); }, TowerType.Plasma,
                myElement);
        }
    }
    
    private void OnPlasmaHit(Vector3 destPosition, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        Messenger<string, float>.Broadcast("Play_sound", "mystic_explosion_blackhole2", visibleStealth, MessengerMode.DONT_REQUIRE_LISTENER);
        OnAttackConnected(0, 1, destPosition, null);
        EffectsVisualManager.Link.SetImpact(destPosition, Quaternion.identity, TowerType.Plasma, myElement);
    }
    #endregion
}
