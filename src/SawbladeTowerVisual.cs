/*
 * Runs a sawblade tower that throws a prepared saw shell each attack. A shell is readied ahead of
 * time: it is positioned at asc, scaled up from zero, and kept in newShell. An attack throws that
 * shell once the turret has turned, and immediately prepares the next one. After spawning, combo
 * modules set the crit multiplier and a percent-of-current-HP bonus hit, which is applied through
 * OnAttackAction when a shell lands.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SawbladeTowerVisual : TowerVisual {
    [SerializeField] private GameObject noneSaw;
    [SerializeField] private GameObject fireSaw;
    [SerializeField] private GameObject earthSaw;
    [SerializeField] private GameObject waterSaw;
    [SerializeField] private GameObject airSaw;
    private GameObject selectedShell;
    private GameObject newShell;

    private float cd;
    private List<GameObject> shells = new List<GameObject>();
    /// <summary>
    /// Fraction of the target's current HP dealt by the bonus hit; it starts at 0.2 and is raised
    /// by a PercentDamage module.
    /// </summary>
    private float actualPercent = 0.2f;
    private float minActualPercent = 0.2f;
    private float modifier = 0.065f;
    private float CriticleModifier = 2f;
    private float MinCritModifier = 2f;
    /// <summary>
    /// Crit chance is fixed at 10%; only the multiplier depends on modules.
    /// </summary>
    private float CriticleChance = 0.1f;

    private System.Action<TowerBase, ITarget> OnAttackAction;

    private void Awake() {
        base.Awake();
        MyBase.SpawnEndEvent += SpawnEndEvent;
    }
    private void OnDestroy() {
        base.OnDestroy();
        MyBase.SpawnEndEvent -= SpawnEndEvent;
    }

    private void SpawnEndEvent(IBaseControl control) {
        var tower = control as TowerBase;
        if (tower != null)
        {
            SetTowerData(tower);
        }
    } 
    /// <summary>
    /// PercentDamage level L in 1..5 gives (L-1)*0.065+0.2, so L=3 gives 0.33. Levels above 5 are
    /// capped at 0.46. CriticalStrike level 3 gives 2*2*0.065+2 = 2.26, capped at 2.52. A level of
    /// 0 or below leaves the value unchanged.
    /// </summary>
    private void SetTowerData(TowerBase tb)
    {
        foreach (var mod in tb.comboMods)
        {
            var modProt = ScriptableObjectDatabase.GetModuleS(mod.SpriteName, mod.level);
            if (modProt is PercentDamage)
            {
                if (modProt.level <= 5 && modProt.level > 0)
                {
                    actualPercent = (modProt.level - 1) * modifier + minActualPercent;
                }
                else if (modProt.level > 5)
                {
                    actualPercent = 4 * modifier + minActualPercent;
                }
            }
            if (modProt is CriticalStrike)
            {
                if (modProt.level <= 5 && modProt.level > 0)
                {
                    CriticleModifier = (modProt.level - 1) * MinCritModifier * modifier + MinCritModifier;
                }
                else if (modProt.level > 5)
                {
                    CriticleModifier = 4 * MinCritModifier * modifier + MinCritModifier;
                }
            }
        }
        (tb.MyAttackers[0] as ModuleAttacker).CritChance = CriticleChance;
        (tb.MyAttackers[0] as ModuleAttacker).CritMultiplier = CriticleModifier;
        // The bonus only hits when Buff.AddBuff returns a buff. At 500 HP and 0.33 it deals 165
        // normal damage in the tower's element.
        OnAttackAction += (TowerBase tower, ITarget target) => {
            var buff = Buff.AddBuff(target, tower, typeof(PercentDamage), float.MaxValue, 1);
            if (buff != null) {
                (target as UnitTarget).TakeDamage(target.HP * actualPercent, DamageType.NORMAL, tower.MyElement, null);
            }
        };
    }
    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected) {
        mTarget = target;
        if (lookTweener != null && lookTweener.IsActive())
        {
            lookTweener.Complete();
        }
        LookAt(target.AttackPoint.position, true);
        // cd sets the shell's grow timing in ReturnNewShell.
        cd = attacker.AttackDelay;
        lookTweener.onComplete += () => StartCoroutine(ShowShoot(null, target, OnAttackConnected));
    }
    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (mTarget != null) {
            Messenger<string, float>.Broadcast("Play_sound","DP-116-STEELFINGER_shot_21", visibleStealth);
            // Throws the shell prepared earlier and readies a replacement at once, so one shell is
            // always waiting.
            var shell = newShell;
            newShell = GetFreeShell();
            yield return null;
            // A short dip of the turret to 1.5 and back to its resting local height.
            MoveTower.DOLocalMoveY(1.5f, 0.1f).OnComplete(() => { MoveTower.DOLocalMoveY(1.704181f, 0.1f); });
            // Speed-based, so the shell travels at 20 units per second toward the attack point's
            // position at launch, easing in exponentially.
            shell.transform.DOMove(mTarget.AttackPoint.position, 20f).SetSpeedBased(true).SetEase(Ease.InExpo).
                OnComplete(() => { 
                    Messenger<string, float>.Broadcast("Play_sound","BloodExplosion", visibleStealth);
                    // Bonus damage runs before the attack is reported, and the shell is then
                    // hidden so it can be reused.
                    OnAttackAction?.Invoke((TowerBase)MyBase, mTarget);
                    OnAttackConnected?.Invoke(0, 1f, Vector3.zero, null);
                    shell.SetActive(false);
                });
        }
    }
    /// <summary>
    /// Reuses the first inactive shell, or else adds a new selectedShell instance under asc.
    /// </summary>
    private GameObject GetFreeShell()
    {
        foreach (var item in shells) {
            if (!item.activeSelf) {
                return ReturnNewShell(item);
            }
        }
        shells.Add(NGUITools.AddChild(asc.gameObject, selectedShell));
        return ReturnNewShell(shells[shells.Count - 1]);
    }
    private GameObject ReturnNewShell(GameObject go) {
        go.transform.localScale = Vector3.zero;
        go.transform.position = asc.position;
        go.SetActive(true);
        // The shell grows after half the cooldown, over a third of it: with cd 1.5 it waits 0.75s
        // and grows over 0.5s.
        go.transform.DOScale(1f, cd / 3).SetEase(Ease.InExpo).SetDelay(cd / 2);
        return go;
    }
    protected override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// Before any attack cd is still 0, so the first shell appears at full scale with no delay.
    /// </summary>
    protected override void SetUpEffects()
    {
        switch (myElement)
        {
            case ElementType.Air:
                selectedShell = airSaw;
                break;
            case ElementType.Earth: 
                selectedShell = earthSaw;
                break;
            case ElementType.Fire: 
                selectedShell = fireSaw;
                break;
            case ElementType.Water: 
                selectedShell = waterSaw;
                break;
            // Any element other than the four listed uses the plain saw.
            default:
                selectedShell = noneSaw;
                break;
        }
        newShell = GetFreeShell();
    }
}
