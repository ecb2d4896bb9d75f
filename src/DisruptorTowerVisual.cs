/*
 * Draws the lightning tower's attack. Each attack fires an arced line from asc to the target,
 * shows an explosion scaled by AOE, invokes the queued hit callback, and then starts a chain of
 * jumps to nearby enemies. Each jump goes to EffectsVisualManager.DrawAdditionalAttack with a
 * callback that applies the hit and searches for the next jump, so the chain advances only as
 * those callbacks run. jumpsCount is rebuilt from the ChainAttack module at spawn end and on
 * level-up. SetUpEffects must run before the first attack, because it creates LightningBall and
 * lightningExplosion.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class DisruptorTowerVisual : TowerVisual
{
    [SerializeField]
    LineRenderer lightning;
    /// <summary>
    /// Jump count when there is no ChainAttack module; SetTowerData resets jumpsCount to this value
    /// before adding any bonus.
    /// </summary>
    int minJumpsCount = 4;
    [SerializeField]
    int jumpsCount = 4;
    float distance = float.MaxValue;
    float tempDist = 0f;
    ITarget BestTarget;
    Collider[] hitColliders;
    ITarget colliderTarget;

    GameObject lightningExplosion;
    Transform LightningBall;
    Transform tempLighting;
    [SerializeField]
    GameObject towerObject;
    [SerializeField]
    GameObject whiteBall;
    [SerializeField]
    GameObject WhiteLightning;
    [SerializeField]
    GameObject airBall;
    [SerializeField]
    GameObject airLightning;
    [SerializeField]
    GameObject earthBall;
    [SerializeField]
    GameObject earthLightning;
    [SerializeField]
    GameObject waterBall;
    [SerializeField]
    GameObject waterLightning;
    [SerializeField]
    GameObject fireBall;
    [SerializeField]
    GameObject fireLightning;
    [SerializeField]
    Texture NoneLineTexture;
    [SerializeField]
    GameObject NoneAoeEffect;
    [SerializeField]
    Texture WaterLineTexture;
    [SerializeField]
    GameObject WaterAoeEffect;
    [SerializeField]
    Texture AirLineTexture;
    [SerializeField]
    GameObject AirAoeEffect;
    [SerializeField]
    Texture EarthLineTexture;
    [SerializeField]
    GameObject EarthAoeEffect;
    [SerializeField]
    Texture FireLineTexture;
    [SerializeField]
    GameObject FireAoeEffect;
    /// <summary>
    /// Target of the latest shot; Update reads it to aim the tower while the line is shown.
    /// </summary>
    ITarget pos;
    Vector3 posN;

    /// <summary>
    /// Search radius used for each chain jump.
    /// </summary>
    [SerializeField]
    float dist;

    Action<float, float, Vector3, ITarget> OnAttackConnected;

    Action a;

    /// <summary>
    /// These subscriptions are removed in OnDestroy, and both places cast MyBase to TowerBase.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        ((TowerBase)MyBase).OnLevelUpEvent += LevelUp;
        ((TowerBase)MyBase).SpawnEndEvent += SpawnEndEvent;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        ((TowerBase)MyBase).OnLevelUpEvent -= LevelUp;
        ((TowerBase)MyBase).SpawnEndEvent -= SpawnEndEvent;
    }
    private void SpawnEndEvent(IBaseControl control)
    {
        TowerBase tb = control as TowerBase;
        if (tb != null) SetTowerData(tb);
    }
    private void LevelUp(TowerBase tb)
    {
        if (tb != null) SetTowerData(tb);
    }
    private void SetTowerData(TowerBase tb)
    {
        // Only the first ChainAttack module counts, by its level: levels 1–2 add nothing, 3–4 add
        // 1, and 5 or any other level adds 2. Example: level 3 gives 4 + 1 = 5 jumps; with no such
        // module the count stays at 4.
        jumpsCount = minJumpsCount;
        foreach (var item in tb.comboMods)
        {
            ModulePrototype m = ScriptableObjectDatabase.GetModuleS(item.SpriteName, item.level);

            if (m is ChainAttack)
            {
                switch (m.level)
                {
                    case 5:
                        jumpsCount += 2;
                        break;
                    case 3:
                    case 4:
                        jumpsCount += 1;
                        break;
                    case 1:
                    case 2:
                        break;
                    default:
                        jumpsCount += 2;
                        break;
                }
                return;
            }
        }
    }

    private void RestartLightningBall(float time)
    {
        // The ball rises to local height 4 over half the attack delay and grows to scale 1 over
        // the whole delay.
        LightningBall.DOLocalMoveY(4, time / 2);
        LightningBall.DOScale(1, time);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        // The callback is kept for chain hits and also queued for the main hit. Each
        // ShowNewLightShoot dequeues exactly one, so the queue and the coroutines stay paired.
        this.OnAttackConnected = OnAttackConnected;
        OnAttackConnectedQueue.Enqueue(OnAttackConnected);
        LightningBall.localScale = new Vector3(1, 1, 1);
        LightningBall.localPosition = Vector3.zero;
        StartCoroutine(ShowNewLightShoot(attacker, target));
        RestartLightningBall(attacker.AttackDelay);

    }
    protected IEnumerator ShowNewLightShoot(IAttacker attacker, ITarget pos)
    {
        this.pos = pos;
        // The third argument varies from 2.5 to 3.5 on each shot. Update measures the line from
        // point 0 to point 10, so the line must hold at least 11 points.
        lightning.SetPositions(EffectsVisualManager.GetPointsOfArc(asc.position, pos.AttackPoint.position, 2.5f + UnityEngine.Random.value, 10, false));
        lightning.gameObject.SetActive(true);
        lightningExplosion.transform.position = pos.AttackPoint.position;
        yield return new WaitForEndOfFrame();
        // The scale equals AOE when AOE is above 0, otherwise 0.5. For example, AOE 3 gives 3 * 2
        // / 2 = 3.
        lightningExplosion.transform.localScale = Vector3.one * (AOE > 0 ? AOE * 2 : 1) / 2;
        mTarget = pos;


        drawShoot = true;


        Messenger<string, float>.Broadcast("Play_sound", AOE > 0 ? "mystic_explosion_lightning" : "LightningImpact1", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
        // The main target's hit fires now, before the chain starts from that target with radius
        // dist.
        OnAttackConnectedQueue?.Dequeue()?.Invoke(0, 1, Vector3.zero, null);
        DoChainAttack((TowerBase)MyBase, pos, dist, jumpsCount,null);
        // The line shows for 0.1 s, then the explosion stays up for half the attack delay.
        yield return new WaitForSeconds(0.1f);
        lightningExplosion.gameObject.SetActive(true);
        lightning.gameObject.SetActive(false);
        drawShoot = false;
        yield return new WaitForSeconds(attacker.AttackDelay / 2);
        lightningExplosion.gameObject.SetActive(false);
    }
    private void DoChainAttack(TowerBase tB,ITarget target, float actualDistMax, int count, List<ITarget> affectedTargets = null)
    {
        // count is the number of jumps left. A call with count 4 can start a jump whose callback
        // recurses with 3, so at most 4 jumps follow the main hit. affectedTargets is shared down
        // the whole chain, so no target is picked twice.
        if (count == 0)
        {
            return;
        }
        if (affectedTargets == null)
            affectedTargets = new List<ITarget>();
        affectedTargets.Add(target);
        hitColliders = Physics.OverlapSphere(target.GlobalPosition, actualDistMax, 512, QueryTriggerInteraction.Ignore);
        distance = float.MaxValue;
        tempDist = 0f;
        BestTarget = null;
        foreach (var hitCollider in hitColliders)
        {
            colliderTarget = hitCollider.GetComponent<ITarget>();
            if (colliderTarget != null && colliderTarget.HP > 0 && !affectedTargets.Contains(colliderTarget))
            {
                // Picks the candidate whose distance is closest to half the radius, not the
                // nearest one. Example with dist 10: targets 4, 8 and 1 units away score 1, 3 and
                // 4, so the one 4 units away wins.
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
            // BestTarget and a are fields, so a later search or attack overwrites them before this
            // callback runs. The callback uses a local copy of the target taken here.
            ITarget nextTarget = BestTarget;
            a = () => 
            {
                // A target that died before the jump landed ends the chain at that point.
                if (nextTarget.HP <= 0)
                {
                    return;
                }
                OnAttackConnected?.Invoke(0, 1, Vector3.zero, nextTarget);
                // --count lowers the captured count, so the next call searches with one jump
                // fewer.
                DoChainAttack(tB, nextTarget, actualDistMax, --count, affectedTargets);
            };

            EffectsVisualManager.Link.DrawAdditionalAttack(tB.MyElement, "Tesla", a, target, 0,nextTarget);
        }

    }

    protected override void SetUpEffects()
    {
        // Each element adds its own ball and explosion as children of towerObject and sets the
        // line texture. Calling this again adds new children.
        switch (myElement)
        {
            case ElementType.None:
                LightningBall = NGUITools.AddChild(towerObject, whiteBall).transform;
                lightning.material.mainTexture = NoneLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, NoneAoeEffect);
                break;
            case ElementType.Water:
                LightningBall = NGUITools.AddChild(towerObject, waterBall).transform;
                lightning.material.mainTexture = WaterLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, WaterAoeEffect);
                break;
            case ElementType.Air:
                LightningBall = NGUITools.AddChild(towerObject, airBall).transform;
                lightning.material.mainTexture = AirLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, AirAoeEffect);
                break;
            case ElementType.Earth:
                LightningBall = NGUITools.AddChild(towerObject, earthBall).transform;
                lightning.material.mainTexture = EarthLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, EarthAoeEffect);
                break;
            case ElementType.Fire:
                LightningBall = NGUITools.AddChild(towerObject, fireBall).transform;
                lightning.material.mainTexture = FireLineTexture;
                lightningExplosion = NGUITools.AddChild(towerObject, FireAoeEffect);
                break;
        }
        LightningBall.localPosition = new Vector3(0, 4, 0);
        LightningBall.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        lightningExplosion.gameObject.SetActive(false);
    }
    protected override void DisableEffects()
    {
        if (LightningBall == null)
        {
            return;
        }
        LightningBall.gameObject.SetActive(false);
    }
    void Update()
    {
        // The tower turns only on the horizontal plane, because the target's y is replaced by the
        // tower's.
        if (lightning.gameObject.activeInHierarchy)
        {
            posN = pos.GlobalPosition;
            posN.y = MoveTower.position.y;
            MoveTower.LookAt(posN);

            // The texture tiles once per 3 units of line length, so a 12-unit line repeats it 4
            // times. The offset scrolls 8 units per second.
            lightning.sharedMaterial.mainTextureScale = new Vector2(Vector3.Distance(lightning.GetPosition(0), lightning.GetPosition(10)) / 3, 1);
            lightning.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 8, 0);
        }
    }
}
