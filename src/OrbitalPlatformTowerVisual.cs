/*
 * Drives several aim objects at once. Each attack detaches and clears the previous targets, puts
 * the main target in slot 0, and fills the other slots with targets in range. It then starts one
 * aim per live target, staggered across a quarter of the attack delay. Aims report hits through
 * HitAction. A target that starts dying is dropped from its slot, and the aim at the same index is
 * stopped. Level-up events re-run SetTowerData for the Mirror and Charge bonuses.
 */
using System;
using System.Collections;
using UnityEngine;

public class OrbitalPlatformTowerVisual : TowerVisual
{
    #region Serialize fields

    [SerializeField]
    private OrbitalPlatformAimController[] aims;

    [SerializeField]
    private ParticleSystem radarEffect;

    #endregion

    #region Private fields

    private float cd;
    /// <summary>
    /// Replaced on every ShowShoot, so hits from aims started in an earlier volley report through
    /// the newest callback.
    /// </summary>
    private Action<float, float, Vector3, ITarget> OnAttackConnected;

    /// <summary>
    /// Sized to aims.Length in Start, so slot i here belongs to aims[i] in ShowShoot and
    /// OnTargetDie.
    /// </summary>
    private ITarget[] targets;

    #endregion

    #region Unity events

    private void Awake ()
    {
        base.Awake ();
        MyBase.OnLevelUpEvent +=LevelUp;
    }

    private void OnDestroy ()
    {
        base.OnDestroy ();
        MyBase.OnLevelUpEvent -=LevelUp;
    }

    #endregion

    #region Methods

    private void LevelUp (TowerBase tb)
    {
        if (tb != null)
            SetTowerData (tb);
    }

    /// <summary>
    /// Applies bonuses per module rather than on a sum: each Mirror adds to Damage from BaseDamage,
    /// and each Charge adds to AttackSpeed from BaseAttackSpeed. Level 2 adds 7.5 percent, 3 adds
    /// 15, 4 adds 22.5 and 5 adds 30. Level 1 adds nothing, and any other level, including 0, falls
    /// to default and adds 30.
    /// </summary>
    private void SetTowerData (TowerBase tb)
    {
        foreach (var mod in tb.comboMods) {
            var modul = ScriptableObjectDatabase.GetModuleS (mod.SpriteName, mod.level);

            if (modul is Mirror)
                switch (modul.level) {
                case 5:
                    tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
                    break;
                case 4:
                    tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 22.5f * 0.01f;
                    break;
                case 3:
                    tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 15f * 0.01f;
                    break;
                case 2:
                    tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 7.5f * 0.01f;
                    break;
                case 1:
                    break;
                default:
                    tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
                    break;
                }

            if (modul is Charge)
                switch (modul.level) {
                case 5:
                    tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 30 * 0.01f;
                    break;
                case 4:
                    tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 22.5f * 0.01f;
                    break;
                case 3:
                    tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 15f * 0.01f;
                    break;
                case 2:
                    tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 7.5f * 0.01f;
                    break;
                case 1:
                    break;
                default:
                    tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 30 * 0.01f;
                    break;
                }
        }
    }

    protected override void Start ()
    {
        base.Start ();
        targets = new ITarget[aims.Length];
    }

    protected override void OnAttackEvent (IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        StartCoroutine (ShowShoot (attacker, target, OnAttackConnected));
    }

    protected override IEnumerator ShowShoot (IAttacker attacker, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        this.OnAttackConnected = OnAttackConnected;
        cd = attacker.AttackDelay;
        var i = 0;
        // Handlers from the previous volley are detached before the slots are cleared, so an old
        // target dying later finds nothing to clear.
        while (i < targets.Length) {
            if (targets[i] != null)
                targets[i].DieStartEvent -= OnTargetDie;
            targets[i] = null;
            i++;
        }

        targets[0] = target;
        var attackerTargets = attacker.TargetsInRange ();
        var index = 1;

        // Other targets fill slots 1 onward in the order returned, skipping the main target.
        // Filling stops once index reaches aims.Length.
        if (attackerTargets != null    ) 
            for ( i = 0; i < attackerTargets.Length; i++)
            {
                if (attackerTargets[i] != targets[0])
                {
                    targets[index] = attackerTargets[i];
                    index++;
                    if (index >= aims.Length)
                        break;
                }
            }


        // Null slots and targets that are not EnabledToAttack are skipped with no wait. With cd 2
        // and four aims, each aim gets 1.5 and the next starts 0.125 s later.
        for (i = 0; i < aims.Length; i++)
            if (targets[i] != null && targets[i].EnabledToAttack) {
                targets[i].DieStartEvent += OnTargetDie;
                aims[i].Init (targets[i], cd * 0.75f, HitAction);
                yield return new WaitForSeconds (cd * 0.25f / aims.Length);
            }
    }

    private void OnTargetDie (ITarget target)
    {
        target.DieStartEvent -= OnTargetDie;

        // IndexOf gives -1 when a new volley has already replaced this target, and the checks
        // below then do nothing.
        var targetIndex = Array.IndexOf (targets, target);

        if (targets.Length > targetIndex && targetIndex >= 0)
            targets[targetIndex] = null;

        if (aims.Length > targetIndex && targetIndex >= 0 && aims != null && aims[targetIndex] != null)
            aims[targetIndex].StopNavigate ();
        
    }

    private void HitAction (ITarget target)
    {
        OnAttackConnected?.Invoke (0, 1, Vector3.zero, target);
        EffectsVisualManager.Link.ShowOrbitalPlatformExplosion (target.AttackPoint.position, myElement);
    }

    protected override void SetUpEffects ()
    {
        for (var i = 0; i < aims.Length; i++)
            aims[i].SetColor (myElement);
        radarEffect.startColor = MyAssetStaticManager.GetEmmisionTowerColor (myElement);
        radarEffect.gameObject.SetActive (true);
    }
    
    private void Update ()
    {
        MoveTower.transform.Rotate (0, 5 * Time.deltaTime, 0);
    }

    #endregion
}
