/*
 * Draws a tower's lightning attack. Each shot arcs a line to the main target and to other targets
 * in range, up to targetsCount lines, reports each hit through the attack callback, and starts a
 * chain from every struck target. A chain hops to living targets not yet struck within dist, up to
 * jumpsCount times, and each hop is reported when the effect manager runs its callback.
 * targetsCount and jumpsCount are rebuilt from the tower's chain modules on spawn end and
 * level-up. The line pool is sized in Start, filled in SetUpEffects and grown on demand. Update
 * turns the tower toward the main target and scrolls the line texture while the lines show.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TeslaV2TowerVisual : TowerVisual
{
    private Transform LightningBall;
    private Transform tempLighting;

    /// <summary>
    /// Callback from the latest OnAttackEvent; chain lambdas read this field when they run, not
    /// when they were made.
    /// </summary>
    private Action<float, float, Vector3, ITarget> OnAttackConnected;
    [SerializeField]
    private LineRenderer lightning;

    private GameObject lightningExplosion;
    /// <summary>
    /// Targets struck during the current shot, shared by every chain, so no chain passes through a
    /// target already recorded by another.
    /// </summary>
    private List<ITarget> affectedTargets = new List<ITarget>();
    private ITarget[] attackerTargets;
    /// <summary>
    /// Scratch state overwritten by every DoChainAttack call, nested ones included.
    /// </summary>
    private Collider[] hitColliders;
    private float tempDist;
    private float distance = float.MaxValue;
    private ITarget BestTarget;
    private ITarget colliderTarget;
    private Action a;

    [SerializeField]
    private GameObject towerObject, whiteBall, WhiteLightning, airBall, airLightning,
                                            earthBall, earthLightning, waterBall, waterLightning, fireBall, fireLightning;

    [SerializeField]
    private Texture NoneLineTexture;
    [SerializeField]
    private GameObject NoneAoeEffect;

    [SerializeField]
    private Texture WaterLineTexture;
    [SerializeField]
    private GameObject WaterAoeEffect;

    [SerializeField]
    private Texture AirLineTexture;
    [SerializeField]
    private GameObject AirAoeEffect;

    [SerializeField]
    private Texture EarthLineTexture;
    [SerializeField]
    private GameObject EarthAoeEffect;

    [SerializeField]
    private Texture FireLineTexture;
    [SerializeField]
    private GameObject FireAoeEffect;

    /// <summary>
    /// Main target of the latest shot; Update turns the tower toward it.
    /// </summary>
    private ITarget pos;
    private Vector3 posN;

    [SerializeField]
    private int targetsCount;
    private LineRenderer[] lightnings;
    [SerializeField]
    private int jumpsCount;
    /// <summary>
    /// Base values that SetTowerData resets to before it adds module bonuses.
    /// </summary>
    private int minJumpsCount = 4, minTargetsCount = 4;
    [SerializeField]
    private float dist;


    void Awake()
    {
        base.Awake();
        (MyBase as TowerBase).OnLevelUpEvent += LevelUp;
        (MyBase as TowerBase).SpawnEndEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        (MyBase as TowerBase).OnLevelUpEvent -= LevelUp;
        (MyBase as TowerBase).SpawnEndEvent -= SpawnEndEvent;
    }

    private void SpawnEndEvent(IBaseControl control)
    {
        var tB = control as TowerBase;
        if (tB != null)
            SetTowerData(tB);
    }

    void LevelUp(TowerBase tb)
    {
        if (tb != null)
            SetTowerData(tb);
    }

    void SetTowerData(TowerBase tb)
    {
        jumpsCount = minJumpsCount;
        targetsCount = minTargetsCount;

        // k is the sum of the levels of the ChainAttack modules, for example levels 3 and 4 give
        // 7, and it is clamped to the range 2 to 10.
        int k = 0;

        for (int i = 0; i < tb.comboMods.Count; i++)
        {
            ModulePrototype p = ScriptableObjectDatabase.GetModuleS(tb.comboMods[i].SpriteName, tb.comboMods[i].level);

            if (p is ChainAttack)
                k += p.level;
        }

        if (k < 2)
            k = 2;
        if (k > 10)
            k = 10;

        // Bonuses over the base 4 and 4: k of 7 or 8 gives 5 targets and 5 jumps, and k of 10
        // gives 6 and 6; k below 5 adds nothing.
        switch (k)
        {
            case 10:
                targetsCount += 2;
                jumpsCount += 2;
                break;
            case 9:
                targetsCount += 2;
                jumpsCount += 1;
                break;
            case 7:
            case 8:
                targetsCount += 1;
                jumpsCount += 1;
                break;
            case 5:
            case 6:
                targetsCount += 1;
                break;
            case 2:
            case 3:
            case 4:
            default:
                break;
        }
    }

    private void RestartLightningBall(float time)
    {
        // Grows the ball back from the zero pose set in OnAttackEvent: it rises to 4.5 in 90% of
        // the attack delay and reaches full scale at the end of it.
        LightningBall.DOLocalMoveY(4.5f, time * 0.9f);
        LightningBall.DOScale(Vector3.one, time);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        this.OnAttackConnected = OnAttackConnected;
        LightningBall.localScale = Vector3.zero;
        LightningBall.localPosition = Vector3.zero;
        // The chain visited list is emptied before ShowShoot starts this shot's chains.
        affectedTargets.Clear();
        StartCoroutine(ShowShoot(attacker, target, OnAttackConnected));
        RestartLightningBall(attacker.AttackDelay);
    }

    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        pos = target;
        attackerTargets = attacker.TargetsInRange();
        // Grows the pool when targetsCount has risen since Start; the pool never shrinks.
        EnsureLightnings(targetsCount);
        // Slot 0 holds the main target, so the other targets fill slots from 1.
        int index = 1;
        // Arcs start at asc; the third argument varies between 2.5 and 3.5 for each arc.
        lightnings[0].SetPositions(EffectsVisualManager.GetPointsOfArc(asc.position, target.AttackPoint.position, 2.5f + UnityEngine.Random.value, 10, false));
        lightnings[0].gameObject.SetActive(true);
        OnAttackConnected?.Invoke(0, 1, Vector3.zero, target);

        DoChainAttack((TowerBase)MyBase, target, dist, jumpsCount);

        if (attackerTargets != null)
        {
            for (int i = 0; i < attackerTargets.Length; i++)
            {
                // With targetsCount 4, the main target plus at most three others get direct arcs
                // and chains.
                if (index >= targetsCount)
                    break;
                if (attackerTargets[i] == target)
                    continue;

                lightnings[index].SetPositions(EffectsVisualManager.GetPointsOfArc(asc.position, attackerTargets[i].AttackPoint.position, 2.5f + UnityEngine.Random.value, 10, false));
                OnAttackConnected?.Invoke(0, 1, Vector3.zero, attackerTargets[i]);

                DoChainAttack((TowerBase)MyBase, attackerTargets[i], dist, jumpsCount);

                lightnings[index].gameObject.SetActive(true);

                index++;
            }
        }

        // Lines stay visible for one frame plus 0.1 s, and Update animates them during that time.
        yield return new WaitForEndOfFrame();

        mTarget = target;
        drawShoot = true;

        Messenger<string, float>.Broadcast("Play_sound", "mystic_explosion_lightning", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
        yield return new WaitForSeconds(0.1f);

        foreach (var item in lightnings)
        {
            if (item == null)
                continue;
            var p = item.gameObject;
            if (p == null)
                continue;
            p.SetActive(false);
        }
        drawShoot = false;
    }

    private void DoChainAttack(TowerBase tB, ITarget target, float actualDistMax, int count)
    {
        // count is the hops left: a chain started with 4 reports up to four targets after its
        // start, and the last target reached is not added to affectedTargets.
        if (count == 0)
            return;

        affectedTargets.Add(target);

        // Candidates come from a sphere of radius actualDistMax around the current target, using
        // layer mask 512 and ignoring trigger colliders.
        hitColliders = Physics.OverlapSphere(target.GlobalPosition, actualDistMax, 512, QueryTriggerInteraction.Ignore);

        distance = float.MaxValue;

        tempDist = 0;
        BestTarget = null;
        for (int i = 0; hitColliders != null && i < hitColliders.Length; i++)
        {
            colliderTarget = hitColliders[i].GetComponent<ITarget>();

            if (colliderTarget != null && colliderTarget.HP > 0 && !affectedTargets.Contains(colliderTarget))
            {
                // Scores by closeness to half the radius: with radius 6, targets at 2 and 5.5
                // score 1 and 2.5, so the one at 2 wins, and one at 3 would score 0.
                tempDist = Mathf.Abs(Vector3.Distance(target.GlobalPosition, colliderTarget.GlobalPosition) - actualDistMax / 2);
                if (distance > tempDist)
                {
                    distance = tempDist;
                    BestTarget = colliderTarget;
                }
            }
        }

        if (BestTarget != null)
        {
            // The lambda keeps its own copy of the chosen target, so later DoChainAttack calls do
            // not change which target it acts on.
            var next = BestTarget;
            a = () =>
            {
                // The hop is dropped if the chosen target has died by the time the lambda runs.
                if (next.HP <= 0) return;

                OnAttackConnected?.Invoke(0, 1, Vector3.zero, next);

                // --count lowers the captured count for the nested call, which stops at zero.
                DoChainAttack(tB, next, actualDistMax, --count);
            };

            // The hop is reported and continued only when the effect manager invokes the lambda.
            EffectsVisualManager.Link.DrawAdditionalAttack(tB.MyElement, "TeslaV2", a, target, 0, new[] { BestTarget });
        }
    }

    protected override void SetUpEffects()
    {
        // Each element picks its own ball, small lightning, line texture and area effect, all
        // created as children of towerObject.
        switch (myElement)
        {
            case ElementType.None:
                LightningBall = NGUITools.AddChild(towerObject, whiteBall).transform;
                tempLighting = NGUITools.AddChild(towerObject, WhiteLightning).transform;
                lightning.material.mainTexture = NoneLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, NoneAoeEffect);
                break;
            case ElementType.Water:
                LightningBall = NGUITools.AddChild(towerObject, waterBall).transform;
                tempLighting = NGUITools.AddChild(towerObject, waterLightning).transform;
                lightning.material.mainTexture = WaterLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, WaterAoeEffect);
                break;
            case ElementType.Air:
                LightningBall = NGUITools.AddChild(towerObject, airBall).transform;
                tempLighting = NGUITools.AddChild(towerObject, airLightning).transform;
                lightning.material.mainTexture = AirLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, AirAoeEffect);
                break;
            case ElementType.Earth:
                LightningBall = NGUITools.AddChild(towerObject, earthBall).transform;
                tempLighting = NGUITools.AddChild(towerObject, earthLightning).transform;
                lightning.material.mainTexture = EarthLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, EarthAoeEffect);
                break;
            case ElementType.Fire:
                LightningBall = NGUITools.AddChild(towerObject, fireBall).transform;
                tempLighting = NGUITools.AddChild(towerObject, fireLightning).transform;
                lightning.material.mainTexture = FireLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, FireAoeEffect);
                break;
        }

        // 4.5 matches the height RestartLightningBall tweens the ball back to.
        LightningBall.localPosition = new Vector3(0f, 4.5f, 0f);
        LightningBall.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

        tempLighting.localPosition = new Vector3(0, 1.35f, 0);
        tempLighting.rotation = Quaternion.Euler(new Vector3(-90f, 180f, 0f));
        tempLighting.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        lightningExplosion.gameObject.SetActive(false);

        // Relies on Start having allocated lightnings; slot 0 is the serialized line, and the rest
        // are hidden clones under the same parent.
        lightnings[0] = lightning;
        for (int i = 1; i < targetsCount; i++)
        {
            lightnings[i] = NGUITools.AddChild(lightning.transform.parent.gameObject, lightning.gameObject).GetComponent<LineRenderer>();
            lightnings[i].transform.localPosition = lightning.transform.localPosition;
            lightnings[i].gameObject.SetActive(false);
        }
    }

    protected override void DisableEffects()
    {
        // The null checks let this run before SetUpEffects has created these objects.
        if (LightningBall != null)
            LightningBall.gameObject.SetActive(false);
        if (tempLighting != null)
            tempLighting.gameObject.SetActive(false);
    }

    private void EnsureLightnings(int count)
    {
        // For example, growing from 4 to 6 clones slots 4 and 5, and the existing renderers are
        // kept.
        if (lightnings.Length >= count)
            return;
        int old = lightnings.Length;
        Array.Resize(ref lightnings, count);
        for (int i = old; i < count; i++)
        {
            lightnings[i] = NGUITools.AddChild(lightning.transform.parent.gameObject, lightning.gameObject).GetComponent<LineRenderer>();
            lightnings[i].transform.localPosition = lightning.transform.localPosition;
            lightnings[i].gameObject.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Sized from targetsCount here; ShowShoot grows it when level-ups raise targetsCount later.
        lightnings = new LineRenderer[targetsCount];
    }

    private void Update()
    {
        // The base line is shown for the main target on each shot, so this runs only while a shot
        // is drawn.
        if (lightning.gameObject.activeInHierarchy)
        {
            // Flattening to the tower's height makes LookAt turn MoveTower only about the vertical
            // axis.
            posN = pos.GlobalPosition;
            posN.y = MoveTower.position.y;

            MoveTower.LookAt(posN, Vector3.up);

            // Tiling follows the line length between points 0 and 10 at one repeat per 3 units, so
            // 12 units gives 4, while the offset scrolls by 8 units per second; sharedMaterial
            // changes reach every renderer using that material.
            lightning.sharedMaterial.mainTextureScale = new Vector2(Vector3.Distance(lightning.GetPosition(0), lightning.GetPosition(10)) / 3f, 1f);
            lightning.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 8, 0);
        }
    }
}
