/*
 * Aims one turret shared by two DualAttacker components. Each attack starts a turn toward the
 * target unless that same point is already being turned to. When the turn tween completes, a
 * coroutine keeps the turret facing that target until it moves out of range. Hit callbacks are
 * stored separately for each attacker. Spawn and stealth tween between the element material and a
 * copy of StealthMaterial.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class DualAttackerTowerVisual : TowerVisual
{
    public DualAttacker atk1;
    public DualAttacker atk2;

    public Action<float, float, Vector3, ITarget> OnAttackConnected1;
    public Action<float, float, Vector3, ITarget> OnAttackConnected2;

    private int num;

    /// <summary>
    /// The point last aimed at; if the point is unchanged and its tween is still live, that tween
    /// is reused.
    /// </summary>
    private Transform LookTarget;
    protected Coroutine watchCoroutine;

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if ((LookTarget != target.AttackPoint) || lookTweener == null || !lookTweener.IsActive())
        {
            LookAt(target.AttackPoint.position);
        }

        // Tracking stops here so it does not fight the new turn.
        if (watchCoroutine != null)
        {
            StopCoroutine(watchCoroutine);
            watchCoroutine = null;
        }
        if (atk1 == attacker)
        {
            mTarget = target;
            OnAttackConnected1 = OnAttackConnected;
            // Handlers pile up on a reused tween. The null check in StartAnimationFor1 and
            // StartAnimationFor2 lets only the first one start tracking.
            lookTweener.onComplete += () => { StartAnimationFor1(target); };
        }
        else 
        {
            // Any attacker other than atk1 lands here; only atk1's target becomes mTarget.
            OnAttackConnected2 = OnAttackConnected;
            lookTweener.onComplete += () => { StartAnimationFor2(target); };
        }
        
        LookTarget = target.AttackPoint;
    }

    protected virtual void StartAnimationFor2(ITarget target)
    {
        if (watchCoroutine == null)
        {
            watchCoroutine = StartCoroutine(WatchCoroutine(target.AttackPoint));
        }
    }

    protected virtual void StartAnimationFor1(ITarget target)
    {
        if (watchCoroutine == null)
        {
            watchCoroutine = StartCoroutine(WatchCoroutine(target.AttackPoint));
        }
    }
    protected IEnumerator WatchCoroutine(Transform targetToWatch)
    {
        Vector3 positionToLookAt = targetToWatch.position;
        positionToLookAt.y = MoveTower.position.y;

        while (true)
        {
            Vector3 temp = transform.position - targetToWatch.position;
            temp.y = 0;

            // Stops once the horizontal distance exceeds the larger MaxRange plus 4; ranges 10 and
            // 14 end tracking beyond 18. After the break, watchCoroutine still refers to the ended
            // coroutine until OnAttackEvent stops and clears it.
            if (temp.magnitude > Mathf.Max(atk1.MaxRange + 4, atk2.MaxRange + 4))
            {
                break;
            }

            positionToLookAt = targetToWatch.position;
            positionToLookAt.y = MoveTower.position.y;
            MoveTower.LookAt(positionToLookAt);
            // Turns the turret again every frame while the target is within reach.
            yield return new WaitForEndOfFrame();
        }
    }
    protected override void OnSpawnStartEvent()
    {
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Object.Instantiate(StealthMaterial);
        }

        TweenInvisible(false, SpawnTime);

        if (spawnTweener != null)
        {
            spawnTweener.onComplete += () =>
            {
                SetMaterial(myElement);
                SetUpEffects();
                MyBase.SpawnEnd();
            };
        }
        else
        {
            SetUpEffects();
            MyBase.SpawnEnd();
        }

        if (HpBar != null)
        {
            HpBar.gameObject.SetActive(false);
        }
    }

    protected override void MakeTowerInvisible(float time)
    {
        spawnTweener.Kill(false);
        DisableEffects();

        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Object.Instantiate(StealthMaterial);
        }

        TweenInvisible(true, time);
    }

    public override void SetVisible(bool visible)
    {
        if (visible)
        {
            SetMaterial(myElement);
        }
        else
        {
            SetMaterial(StealthMaterial);
        }
    }
}
