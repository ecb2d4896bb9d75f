/*
 * Runs a beam effect that follows targets. Each attack event resets checkTime, re-initialises the
 * effect with the current beamSpeed, and moves it toward the target. A hit is reported only once
 * the effect is heated. Update stops a heated effect when no attack event has come for longer than
 * timeToHeatUp plus epsilon. Level-up events rebuild beamSpeed and add range and damage.
 */
using System;
using UnityEngine;

public class OrbitalPrismTowerVisual : TowerVisual
{
    #region Serialize fields
    
    [SerializeField]
    private ParticleSystem radarEffect;

    [SerializeField]
    private float distanceToStopAim;

    [SerializeField]
    private float timeToHeatUp;

    #endregion

    #region Private fields
    
    private float beamSpeed;
    private OrbitalPrismEffectVisual myEffect;
    private readonly float minBeamSpeed = 1.4f;
    private float checkTime;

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
        var attackSpeedLvl = 0;
        var mirrorChargeLvl = 0;

        // Restarts from 1.4 on each call, so only the current modules count.
        beamSpeed = minBeamSpeed;

        foreach (var mod in tb.comboMods)
        {
            var modul = ScriptableObjectDatabase.GetModuleS(mod.SpriteName, mod.level);
            
            if (modul is LevelUp)
            {
                // Counts only the Mirror and Charge levels met before this module in the list.
                // With none yet, the factor is -0.075 and the range shrinks by 7.5 percent. With a
                // sum of 3, the range grows by 15 percent.
                tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * ((mirrorChargeLvl - 1) * 0.075f);
            }

            if (modul is AttackSpeedUp)
            {
                attackSpeedLvl += modul.level;
            }
            
            if (modul is Mirror || modul is Charge)
            {
                mirrorChargeLvl += modul.level;
            }
        }
        // A speed sum of 2 leaves beamSpeed at 1.4, 4 raises it to 1.61, and 0 lowers it to 1.19.
        // Damage likewise gains 7.5 percent of BaseDamage per Mirror or Charge level above 2, and
        // loses it below 2.
        beamSpeed += beamSpeed * ((attackSpeedLvl - 2) * 0.075f);
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((mirrorChargeLvl - 2) * 0.075f);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        checkTime = Time.timeSinceLevelLoad;
        mTarget = target;
        myEffect.Init(beamSpeed, distanceToStopAim, timeToHeatUp);
        myEffect.MoveEffectTo(target.AttackPoint.position, attacker.AOERange);
        // Until the effect is heated it moves but reports nothing. Once heated, each event passes
        // attacker.AttackDelay and the effect's position.
        if (myEffect.IsHeated)
            OnAttackConnected?.Invoke(attacker.AttackDelay, 1, myEffect.transform.position, null);
    }
    
    protected override void SetUpEffects()
    {
        radarEffect.startColor = MyAssetStaticManager.GetEmmisionTowerColor(myElement);
        radarEffect.gameObject.SetActive(true);
        myEffect = EffectsVisualManager.Link.GetEffect(TowerType.OrbitalPrism, myElement).
            GetComponent<OrbitalPrismEffectVisual>();
        myEffect.gameObject.SetActive(true);
        myEffect.Init(beamSpeed, distanceToStopAim, timeToHeatUp);
    }

    private void Update()
    {
        MoveTower.transform.Rotate(0, 5 * Time.deltaTime, 0);
        if(myEffect != null && myEffect.IsHeated && Time.timeSinceLevelLoad - checkTime > timeToHeatUp + epsilon)
            myEffect.StopEffect();
    }

    #endregion
}
