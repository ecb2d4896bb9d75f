/*
 * Drives how a tower looks in play. It subscribes to the tower's events in Start and fades the
 * tower in on spawn and out on destroy by tweening a shader float on its own copy of the stealth
 * material. It also swaps renderer materials to match the tower's element and turns the tower
 * toward targets when it attacks. The tower's logic waits on the spawn fade, because the fade's
 * completion callback is what calls SpawnEnd. AddEvents and UnSubscribe must pair the same
 * handlers. RenderInfo holds one group of renderers with a material for each element and applies
 * the material that matches the tower's element.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Объект башни, который спавниться в игре
/// </summary>

public class TowerVisual : UnitVisual
{
    /// <summary>
    /// Values of the shader's _Stealth float: the spawn fade runs from invisibleStealth (0.86) down
    /// to visibleStealth (0.2), and the destroy fade runs the other way.
    /// </summary>
    protected const float visibleStealth = 0.2f;
    protected const float invisibleStealth = 0.86f;
    protected const float ROTATION_SPEED = 200f;

    //оставляем только один материал для невидимости
    public Material StealthMaterial;

    /// <summary>
    /// Length of the fade-in tween in seconds. OnSpawnStartEvent passes it as the total time, so
    /// the fade-in starts with no delay (SpawnTime - SpawnTime = 0).
    /// </summary>
    public float SpawnTime;
    /// <summary>
    /// Length of the fade-out tween in seconds. The delay is the total time minus this value, so
    /// the fade ends at that total: a time of 3 and a DeSpawnTime of 1 wait 2 seconds, then fade
    /// for 1 second.
    /// </summary>
    public float DeSpawnTime;

    /// <summary>
    /// Enabled while the tower's AI is in TurnedOffState; OnAiStateChange toggles it.
    /// </summary>
    public SpriteRenderer TurnedOffSprite;

    [SerializeField] private GameObject SelectObjcet;

    private Tweener selectParam;

    private Tweener selerRotateParam;

    /// <summary>
    /// Cached from the TowerBase in Start; used to restore element materials after the spawn fade
    /// and in SetVisible.
    /// </summary>
    protected ElementType myElement;

    /// <summary>
    /// Holds the latest fade tween from TweenInvisible. The spawn fade's onComplete is attached to
    /// this field, so killing it stops the pending SpawnEnd.
    /// </summary>
    protected Tweener spawnTweener;

    /// <summary>
    /// Created lazily by Instantiate, giving each tower its own material, so tweening _Stealth does
    /// not change the shared StealthMaterial asset or other towers.
    /// </summary>
    protected Material InvisibleMaterial;

    public override void AddEffect(Buff buff) {
        base.AddEffect(buff);
    }

    /// <summary>
    /// Shows the sprite when the new state (second argument) is TurnedOffState and hides it when
    /// the old state (first argument) was. Equal states and moves between other states change
    /// nothing.
    /// </summary>
    private void OnAiStateChange(AIStatesEnum arg1, AIStatesEnum arg2) {
        if (arg1 == arg2) return;
        if (arg2 == AIStatesEnum.TurnedOffState) {
            TurnedOffSprite.gameObject.SetActive(true);
        }
        else if (arg1 == AIStatesEnum.TurnedOffState) {
            TurnedOffSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does not call the base version; it removes the same common handlers itself and then the
    /// tower-only ones, mirroring AddEvents.
    /// </summary>
    protected override void UnSubscribe()
    {
        if (MyBase != null)
        {
            MyBase.BaseAttackStartEvent -= OnAttackEvent;
            MyBase.DieStartEvent -= OnDieStartEvent;
            MyBase.SpawnStartEvent -= OnSpawnStartEvent;
            MyBase.IJustHaveMadenCrit -= Write;
            MyBase.IJustHaveEvaded -= Write;
            MyBase.TakeDamageEvent -= OnTakeDamage;
            // Bases that are not TowerBase only ever got the common handlers, so only those are
            // removed.
            TowerBase tower = MyBase as TowerBase;
            if (tower != null)
            {
                tower.OnTowerDestroy -= MakeTowerInvisible;
                tower.AddEnergy -= AddEnergy;
                tower.SelectTowerAction -= SelectTower;
                tower.AiStateChanged -= OnAiStateChange;
				tower.OnLevelUpEvent -= OnLevelUpEvent;
            }
		}
    }

    /// <summary>
    /// Shows a popup at the tower's position for energy the tower gained or spent.
    /// </summary>
    private void AddEnergy(float energy) {
        EffectsVisualManager.Link.ShowSpendOrAddEnergy(
                transform.position,
                energy
        );
    }

    public void SelectTower(bool showSelect) {
        if (SelectObjcet != null)
        {
            SelectObjcet.SetActive(showSelect);
        }
    }

    /// <summary>
    /// Replaces the base subscription with the common handlers plus the tower-only ones. Start
    /// calls it once, and a second call would make each handler fire twice.
    /// </summary>
    protected override void AddEvents() {
        if (MyBase != null) {
            MyBase.BaseAttackStartEvent += OnAttackEvent;
            MyBase.DieStartEvent += OnDieStartEvent;
            MyBase.SpawnStartEvent += OnSpawnStartEvent;
            MyBase.IJustHaveMadenCrit += Write;
            MyBase.IJustHaveEvaded += Write;
            MyBase.TakeDamageEvent += OnTakeDamage;
            TowerBase tower = MyBase as TowerBase;
            if (tower != null) {
                tower.OnTowerDestroy += MakeTowerInvisible;
                tower.AddEnergy += AddEnergy;
                tower.SelectTowerAction += SelectTower;
                tower.AiStateChanged += OnAiStateChange;
                tower.OnLevelUpEvent += OnLevelUpEvent;
            }
        }
    }

    /// <summary>
    /// Refreshes AOE from the first attacker after a level-up; ShowShoot uses AOE to size the hit
    /// sphere.
    /// </summary>
    protected virtual void OnLevelUpEvent(TowerBase towerBase) {
        if (MyBase.MyAttackers.Length > 0) {
            AOE = MyBase.MyAttackers[0].AOERange;
        }
    }

    /// <summary>
    /// base.Start subscribes the events. The attacker checks leave AOE at its current value when
    /// there is no usable first attacker.
    /// </summary>
    protected override void Start() {
        base.Start();
        if (MyBase.MyAttackers!=null &&
            MyBase.MyAttackers.Length >0 &&
            MyBase.MyAttackers[0] != null ) {
            AOE = MyBase.MyAttackers[0].AOERange;
        }
        myElement = (MyBase as TowerBase).MyElement;
    }

    /// <summary>
    /// Replaces the base spawn flow. It fades the tower in over SpawnTime, and only when the fade
    /// completes does it apply the element materials, start the effects and report SpawnEnd. The HP
    /// bar stays hidden for towers.
    /// </summary>
    protected override void OnSpawnStartEvent() {
        if (InvisibleMaterial == null) {
            InvisibleMaterial = Instantiate(StealthMaterial);
        }

        TweenInvisible(false, SpawnTime);

        if (spawnTweener != null) {
            // += chains onto any onComplete the tween already has, so this callback runs in
            // addition to it.
            spawnTweener.onComplete += () => {
                                           SetMaterial(myElement);
                                           SetUpEffects();
                                           MyBase.SpawnEnd();
                                       };
        }
        else {
            // With no tween the spawn finishes at once, with the materials left as they are.
            SetUpEffects();
            MyBase.SpawnEnd();
        }

        if(HpBar!=null) HpBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes a world point, unlike the base, which takes a direction. The tower turns only around
    /// Y, at 200 degrees per second (speed-based). A new turn starts only when none is running or
    /// for an attack; otherwise the request is dropped and null is returned.
    /// </summary>
    protected override Tweener LookAt(Vector3 pointToLook, bool isAttack = false) {
        if (lookTweener == null ||
            !lookTweener.active ||
            lookTweener.IsComplete() ||
            isAttack) {
            if (lookTweener != null) {
                lookTweener.Kill();
            }

            try {
                // OnKill clears the field, so the next call sees no running turn and may start
                // one.
                lookTweener =
                        MoveTower.DOLookAt(pointToLook, 200, AxisConstraint.Y)
                                 .SetSpeedBased()
                                 .OnKill(() => { lookTweener = null; });
            }
            catch (Exception e) {
                // On a DOTween exception the field is cleared so later calls can start a fresh
                // turn.
                Debug.LogError($"Error in Tower visual - Exception in DOTween: {e}");
                lookTweener = null;
            }

            return lookTweener;
        }

        return null;
    }

    /// <summary>
    /// Passes world points to LookAt, matching the override above. If there is no target and the
    /// point is within epsilon of the tower, the tower does not turn, but the shot is still shown.
    /// </summary>
    protected override void OnAttackEvent(
            IAttacker attacker,
            Vector3 point,
            ITarget target,
            Action<float, float, Vector3, ITarget> OnAttackConnected) {
        if (target != null) {
            LookAt(target.GlobalPosition, true);
        }
        else if ((point - transform.position).magnitude > epsilon) {
            LookAt(point, true);
        }

        StartCoroutine(ShowShoot(
                attacker,
                target,
                OnAttackConnected
        ));
    }

    /// <summary>
    /// Hooks for subclasses: SetUpEffects runs after the spawn fade, and DisableEffects runs when
    /// the tower starts to vanish.
    /// </summary>
    protected virtual void SetUpEffects() {
    }

    protected virtual void DisableEffects() {
    }

    public virtual void ActivateConsumableBuff() {
    }

    /// <summary>
    /// Puts one material on every renderer in every group, replacing per-element looks; used for
    /// the stealth fade.
    /// </summary>
    protected void SetMaterial(Material mat) {
        foreach (var info in RenderInfos) {
            foreach (var renderer in info.renderers) {
                renderer.sharedMaterial = mat;
            }
        }
    }

    protected void SetMaterial(ElementType type) {
        foreach (var info in RenderInfos) {
            info.SetUPColorNew(type);
        }
    }

    /// <summary>
    /// Sets _Stealth to the start value, then tweens it linearly to the end value after a delay of
    /// time minus the fade length. OnStart swaps the renderers to InvisibleMaterial only when the
    /// tween actually begins, so the tower keeps its normal look during the delay.
    /// </summary>
    protected void TweenInvisible(bool invisible, float time) {
        if (invisible) {
            InvisibleMaterial.SetFloat("_Stealth", visibleStealth);
            spawnTweener = InvisibleMaterial.DOFloat(
                                                 invisibleStealth,
                                                 "_Stealth",
                                                 DeSpawnTime)
                                             .SetEase(Ease.Linear)
                                             .SetDelay(time - DeSpawnTime)
                                             .OnStart(() => { SetMaterial(InvisibleMaterial); });
        }
        else {
            InvisibleMaterial.SetFloat("_Stealth", invisibleStealth);
            spawnTweener = InvisibleMaterial.DOFloat(
                                                 visibleStealth,
                                                 "_Stealth",
                                                 SpawnTime)
                                             .SetEase(Ease.Linear)
                                             .SetDelay(time - SpawnTime)
                                             .OnStart(() => { SetMaterial(InvisibleMaterial); });
        }

        InvisibleMaterial.EnableKeyword("_Stealth");
    }

    /// <summary>
    /// Killing the spawn tween first keeps a fade-in that is still running from restoring element
    /// materials or calling SpawnEnd. The fade-out then ends `time` seconds from now.
    /// </summary>
    protected virtual void MakeTowerInvisible(float time) {
        spawnTweener.Kill();
        DisableEffects();

        if (InvisibleMaterial == null) {
            InvisibleMaterial = Instantiate(StealthMaterial);
        }

        TweenInvisible(true, time);
    }

    /// <summary>
    /// Когда башня становится видимой
    /// </summary>
    /// <param name="visible">true - показать башню</param>
    public virtual void SetVisible(bool visible) {
        // Visible puts back the tower's own element materials.
        if (visible) {
            SetMaterial(myElement);
        }
        else {
            // Uses the shared StealthMaterial asset, not this tower's tweened copy, so the look
            // follows whatever _Stealth value that asset holds.
            SetMaterial(StealthMaterial);
        }
    }

    /// <summary>
    /// Groups of renderers, each with its own set of element materials; SetMaterial walks all of
    /// them.
    /// </summary>
    public List<RenderInfo> RenderInfos;
}

/// <summary>
/// Serializable so Unity can show and save the groups in the inspector inside TowerVisual's list.
/// </summary>
[Serializable]
public class RenderInfo {
    public List<Renderer> renderers;
    public Material NonElementMaterial;
    public Material FireMaterial;
    public Material WaterMaterial;
    public Material AirMaterial;
    public Material EarthMaterial;

    /// <summary>
    /// Picks the material for the element. None and any value not listed fall back to
    /// NonElementMaterial. The result is set on every renderer in this group.
    /// </summary>
    public void SetUPColorNew(ElementType myElement) {
        Material mat = NonElementMaterial;
        switch (myElement) {
            case ElementType.Air:
                mat = AirMaterial;
                break;
            case ElementType.Earth:
                mat = EarthMaterial;
                break;
            case ElementType.Fire:
                mat = FireMaterial;
                break;
            case ElementType.None:
                mat = NonElementMaterial;
                break;
            case ElementType.Water:
                mat = WaterMaterial;
                break;
            default:
                mat = NonElementMaterial;
                break;
        }

        
        foreach (var renderer in renderers) {
            renderer.sharedMaterial = mat;
        }
    }
}
