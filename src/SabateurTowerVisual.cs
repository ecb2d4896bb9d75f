/*
 * Drives the tower's visual side of mine laying. When the base raises its mine spawn event, a
 * coroutine turns the rotating core toward each target point in turn, fires the matching mortar
 * and flies the mine along an arc to its point. The fields indexOfMortar, minePosition, mine and
 * finishedShot carry the current shot from SpawnMines into Shoot and LaunchMine. Shots therefore
 * run one at a time: SpawnMines waits until LaunchMine sets finishedShot before it aims the next
 * mortar. The class also fades the stealth and element materials on spawn and on going invisible,
 * and it leaves the generic attack event empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SabateurTowerVisual : TowerVisual
{
    /// <summary>
    /// Start indexes this array by the element value cast to int, so it needs an entry for each
    /// element that is used.
    /// </summary>
    [SerializeField] public GameObject[] MuzzleFlashPrefab;
    /// <summary>
    /// One muzzle flash instance is shared by all mortars; each shot moves it to the firing
    /// mortar's muzzle point and enables it again.
    /// </summary>
    [SerializeField] public GameObject ActiveMuzzleFlash;

    /// <summary>
    /// MuzzlePoints, MountTransforms and MortarAnimators all use the same mortar index (0 to 2 in
    /// SpawnMines), so their entries must stay in step.
    /// </summary>
    [SerializeField] public Transform[] MuzzlePoints;

    [SerializeField] public Transform[] MountTransforms;

    [SerializeField] public Transform RotationCore;

    [SerializeField] public Animator[] MortarAnimators;

    /// <summary>
    /// This is flipped at the start of each volley, so consecutive volleys sweep the core in
    /// opposite directions.
    /// </summary>
    [SerializeField] public bool CounterClockwise;

    /// <summary>
    /// It is set false before each rotation and true by LaunchMine once the mine's flight has
    /// begun; SpawnMines polls it to run shots one after another.
    /// </summary>
    bool finishedShot;

    /// <summary>
    /// Once OnDieStartEvent sets this, Shoot returns early without firing.
    /// </summary>
    bool isDie;

    public const string AttackTrigger = "Attack";

    int indexOfMortar;

    Vector3 minePosition;

    SimpleMine mine;

    const float DelayBeforeMineLaunch = 0.15f;

    const float SpeedOfMine = 8f;

    protected override void Start()
    {
        base.Start();
        ActiveMuzzleFlash = Instantiate(MuzzleFlashPrefab[(int)myElement]);
        ActiveMuzzleFlash.SetActive(false);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
    }

    protected override void UnSubscribe()
    {
        base.UnSubscribe();

        // Only a SabateurBase exposes MineSpawnEvent; any other base gets no mine handler.
        if (MyBase as SabateurBase != null)
        {
            (MyBase as SabateurBase).MineSpawnEvent -= OnMineSpawnEvent;
        }
    }

    protected override void AddEvents()
    {
        base.AddEvents();

        if (MyBase as SabateurBase != null)
        {
            (MyBase as SabateurBase).MineSpawnEvent += OnMineSpawnEvent;
        }
    }

    void OnMineSpawnEvent(List<Vector3> arg1, List<SimpleMine> arg2)
    {
        // Each event starts its own volley coroutine. arg1 holds the target points and arg2 the
        // mine for the same index.
        StartCoroutine(SpawnMines(arg1, arg2));
    }

    IEnumerator SpawnMines(List<Vector3> arg1, List<SimpleMine> arg2)
    {
        // Directions are flattened to y = 0, so the turn angles are measured in the horizontal
        // plane only.
        Vector3[] directions = new Vector3[arg1.Count];
        for (int i = 0; i < arg1.Count; i++)
        {
            directions[i] = arg1[i] - transform.position;
            directions[i].y = 0;
        }

        CounterClockwise = !CounterClockwise;

        Vector3 MountDirection= new Vector3();
        float MinAngle=5000;
        int index = 0;
        List<int> usedIndexes = new List<int>(); //исопльзованные диры для стрельбы
        // A volley fires at most three shots, one per mortar i, even when more points arrive;
        // points beyond that are not fired at.
        for (int i = 0; i < 3&& i< arg1.Count; i++)
        {
            index = -1;
            MinAngle = 5000;
            // This loop picks the unused target that needs the smallest turn from mortar i's
            // direction, measured in the current sweep direction.
            for (int j = 0; j < arg1.Count; j++)
            {
                if (usedIndexes.Contains(j))
                {
                    continue;
                }
                MountDirection = MountTransforms[i].position - transform.position;
                MountDirection.y = 0;
                float angle = Vector3.SignedAngle(MountDirection, directions[j], Vector3.up);
                // The angle is forced into the sweep direction. For example, a target at -30
                // degrees becomes 330 when sweeping counter-clockwise, and a target at +30 becomes
                // -330 when sweeping clockwise.
                if (CounterClockwise && angle < 0f)
                {
                    angle += 360;
                }
                else if (!CounterClockwise && angle > 0f)
                {
                    angle -= 360;
                }

                // Because MinAngle starts at 5000, the first candidate always wins; on a tie the
                // earlier index is kept.
                if (Mathf.Abs(angle) < Mathf.Abs(MinAngle))
                {
                    MinAngle = angle;
                    index = j;
                }
            }    

            finishedShot = false;
            indexOfMortar = i;
            minePosition = arg1[index];
            mine = arg2[index];

            // A turn larger than 180 degrees is split into two linear halves, each lasting
            // |angle|/480 seconds; a 300 degree turn, for example, takes two steps of 0.625 s. A
            // single tween straight to the final euler angles could go the shorter way round.
            if (Mathf.Abs(MinAngle) > 180)
            {
                DOTween.Sequence()
                    .Append(
                        RotationCore.DORotate(RotationCore.rotation.eulerAngles + Vector3.up * MinAngle / 2f, Mathf.Abs(MinAngle) / 480)
                           .SetEase(Ease.Linear)
                    )
                    .Append(
                        RotationCore.DORotate(RotationCore.rotation.eulerAngles + Vector3.up * MinAngle, Mathf.Abs(MinAngle) / 480)
                           .SetEase(Ease.Linear)
                    )
                    .OnComplete(() =>
                    {
                        Shoot(mine);
                    })
                    .SetEase(Ease.OutQuad);
            }
            else
            {
                // Turns of 180 degrees or less run speed-based, at 240 degrees per second.
                RotationCore.DORotate(RotationCore.rotation.eulerAngles + Vector3.up * MinAngle, 240)
                   .SetSpeedBased()
                   .OnComplete(() =>
                   {
                       Shoot(mine);
                   })
                   .SetEase(Ease.OutQuad);

            }

            // The coroutine waits until LaunchMine marks the shot as started, then marks the
            // target used and aims the next mortar.
            while (!finishedShot)
            {
                yield return new WaitForEndOfFrame();
            }
            usedIndexes.Add(index);
            
        }        
    }

    protected override void OnDieStartEvent(IBaseControl ibc)
    {
        base.OnDieStartEvent(ibc);
        isDie = true;
    }

    void Shoot(SimpleMine mine)
    {
        if (isDie)
        {
            return;
        }

        Messenger<string, float>.Broadcast("Play_sound", "mystic_shoot_nuke", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);

        ActiveMuzzleFlash.SetActive(false);
        // The mine appears at the mortar's mount point and is enabled before the fire animation is
        // triggered.
        mine.transform.position = MountTransforms[indexOfMortar].position;
        mine.gameObject.SetActive(true);
        MortarAnimators[indexOfMortar].SetTrigger(AttackTrigger);

        // The flight starts after the short delay in LaunchMine, while the muzzle flash is placed
        // at once.
        StartCoroutine(LaunchMine(mine));

        ActiveMuzzleFlash.transform.position = MuzzlePoints[indexOfMortar].position;
        ActiveMuzzleFlash.transform.rotation = MuzzlePoints[indexOfMortar].rotation;
        ActiveMuzzleFlash.SetActive(true);
    }

    IEnumerator LaunchMine(SimpleMine mine)
    {
        yield return new WaitForSeconds(DelayBeforeMineLaunch);

        // indexOfMortar and minePosition are read after the 0.15 s wait. SpawnMines is still
        // waiting on finishedShot at that point, so both values still belong to this shot.
        Vector3[] path = EffectsVisualManager.GetPointsOfArc(MountTransforms[indexOfMortar].position, minePosition, 5f, 10, true);

        // The mine flies along the arc at 8 units per second and is armed through Activate on
        // arrival; the spin shake runs alongside the flight.
        mine.transform.DOPath(path, SpeedOfMine, PathType.Linear, PathMode.Full3D, 15).SetSpeedBased().OnComplete(mine.Activate);
        mine.transform.DOShakeRotation(0.5f, 280);

        // This is set as soon as the flight starts, not when the mine lands, so the next rotation
        // overlaps this mine's flight.
        finishedShot = true;
    }

    protected override void OnSpawnStartEvent()
    {
        // The stealth material copy is made lazily, here or in MakeTowerInvisible, whichever runs
        // first.
        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Instantiate(StealthMaterial);
        }

        TweenInvisible(false, SpawnTime);

        // If TweenInvisible produced a tween, the element material, the effects and SpawnEnd wait
        // for it to finish. Otherwise the effects and SpawnEnd run at once and the material is not
        // reset.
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
        DOTween.Kill(spawnTweener, false);
        DisableEffects();

        if (InvisibleMaterial == null)
        {
            InvisibleMaterial = Instantiate(StealthMaterial);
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
