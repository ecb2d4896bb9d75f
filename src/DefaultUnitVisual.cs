/*
 * Drives a unit's look. It picks one model from unitsList, shows a shield object and a shield bar,
 * tints the model for slow and stun buffs, and plays the death sequence. It listens to UnitBase
 * shield events and to the target's state changes from AddEvents, and it drops those listeners in
 * UnSubscribe. ActivateModel must choose CurrentModelData before Start, because Start and most
 * handlers use it without a null check. Death runs from OnDieStartEvent through the DieDelay
 * coroutine, which hides the model after two seconds and then calls MyBase.DieEnd.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DefaultUnitVisual : UnitVisual {

    public UnityEngine.GameObject Shield;
    public UnityEngine.GameObject BlackShield;
    UnityEngine.GameObject CurrentShield;
    [SerializeField]
    protected Transform HpCanvas;
    [SerializeField]
    protected HPBarController ShieldBar;

    private DG.Tweening.Tweener offsetTweener;
    float time;
    bool find;
    UnitModelData CurrentModelData;

    public float SpeedFactor = 1f;

    [SerializeField]
		private List<DopUnitModelData> unitsList = new List<DopUnitModelData>();

    /// <summary>
    /// Passes MyBase.SpeedFactor, not this class's own SpeedFactor field.
    /// </summary>
    public void ReloadModel() {
        if(CurrentModelData != null) {
            CurrentModelData.ReloadModel(MyBase.SpeedFactor);
        }
    }

    protected Transform AttackPoint {
        get {
            // Falls back to this unit's own transform until a model has been chosen.
            return CurrentModelData != null ? CurrentModelData.AtackPoint : transform;
        }
    }
		private float tmp = 10f;
		private float maxTime = 15f;
		private float minTime = 5f;

    private void OnTargetStateChange(ITarget t) {
        // Re-applies the shield each time the target becomes attackable again.
        if (t.EnabledToAttack) {
            SetShield(((MyBase as UnitBase).myTarget as UnitTarget).MyElement.EType);
        }
    }

    public override void AddEffect(Buff buff) {
            // Invisible units get no buff tint.
            if (MyBase.myTarget.IsInvisible) {
                    return;
            }
            // A slow buff tints the model, and the default material is restored when the buff
            // ends.
            if (buff.BuffType == typeof(SlowOnHit) || buff.BuffType == typeof(AOESlowOnKill)) {
                CurrentModelData.SetSlow();
                buff.OnEnd += () =>
                    {
                        CurrentModelData.SetDefaultMaterial();
                    };
            }
            else if (buff.BuffType == typeof(StunOnHit) || buff.BuffType == typeof(AOEStunOnKill)) {
                CurrentModelData.SetStun();
                // When a stun ends, the model is reloaded only if the unit is still alive, so a
                // dead unit's death visuals are left alone.
                buff.OnEnd += () =>
                    {
                        if (MyBase.myTarget.HP > 0f) {
                            CurrentModelData.ReloadModel(MyBase.SpeedFactor);
                        }
                    };
            }
    }

    protected override void AddEvents() {
        base.AddEvents();
        (MyBase as UnitBase).OnShieldDamage += OnShieldDamage;
        (MyBase as UnitBase).OnShieldCreate += OnShieldCreate;
        (MyBase as UnitBase).OnShieldDestroyed += OnShieldDestroyed;
        (MyBase as UnitBase).myTarget.StateChangedEvent += OnTargetStateChange;
    }

    protected override void UnSubscribe() {
        base.UnSubscribe();
        (MyBase as UnitBase).OnShieldDamage -= OnShieldDamage;
        (MyBase as UnitBase).OnShieldCreate -= OnShieldCreate;
        (MyBase as UnitBase).OnShieldDestroyed -= OnShieldDestroyed;
        (MyBase as UnitBase).myTarget.StateChangedEvent -= OnTargetStateChange;
    }

    void OnShieldDestroyed() {
        if (CurrentShield != null) {
            CurrentShield.SetActive(false);
        }
        if (ShieldBar != null) {
            ShieldBar.gameObject.SetActive(false);
        }

    }
    void OnShieldCreate() {
        if (CurrentShield != null) {
            CurrentShield.SetActive(true);
        }
        if (ShieldBar != null) {
            ShieldBar.gameObject.SetActive(true);
        }
        // Refreshes the bar at once, so a new shield shows its current count.
        OnShieldDamage();
    }

    void OnShieldDamage() {
        if (ShieldBar != null && MyBase != null && MyBase.myTarget != null) {
            // The bar is full at 3 shields. For example, 2 shields give 2/3 ≈ 0.67.
            ShieldBar.Value = ((MyBase.myTarget as UnitTarget).ShieldCount * 1f) / 3f;
        }
    }
    public override void DamageAnimation() {
            base.DamageAnimation();
            if (MyBase.myTarget.IsInvisible) {
                    return;
            }
            // The hit flash is skipped while the slow tint is active.
            if (!CurrentModelData.isSlow) {
                CurrentModelData.DamageAnimation();
            }
    }

    protected override void OnLoad() {
        if (MyBase == null) {
            // Without an assigned owner, looks two levels up the hierarchy for the IBaseControl.
            if (transform.parent != null && transform.parent.parent != null) {
                MyBase = transform.parent.parent.GetComponent<IBaseControl>();
            }
        }
        MyBase.SetUnitVisual(this);
        MyBase.SetAttackPoint(AttackPoint);

        if (HpBar == null) {
            // Builds a bar from the "Models\\hpBar" resource, 3 units above the parent at one
            // tenth scale. The shield bar below uses the same prefab and placement.
            GameObject hpBarPrefab = Resources.Load("Models\\hpBar") as GameObject;
            GameObject hpBar = Instantiate(hpBarPrefab);
            hpBar.transform.parent = transform.parent;
            hpBar.transform.rotation = Quaternion.identity;
            hpBar.transform.localPosition = new Vector3(0, 3, 0);
            hpBar.transform.localScale = Vector3.one * 0.1f;
            HpBar = hpBar.GetComponent<HPBarController>();
        }

        if (HpBar != null) {
            HpBar.Value = 1f;
        }

        if (ShieldBar == null) {
            GameObject hpBarPrefab = Resources.Load("Models\\hpBar") as GameObject;
            GameObject hpBar = Instantiate(hpBarPrefab);
            hpBar.transform.parent = transform.parent;
            hpBar.transform.rotation = Quaternion.identity;
            hpBar.transform.localPosition = new Vector3(0, 3, 0);
            hpBar.transform.localScale = Vector3.one * 0.1f;
            ShieldBar = hpBar.GetComponent<HPBarController>();
        }
    }

    protected override void OnDieStartEvent(IBaseControl ibc) {
        if (ibc.MyRace == Race.ZERG) {
            // The death sound plays only for units that did not reach the exit, and only when an
            // AudioManager exists.
            if (AudioManager.Link != null && ibc is UnitBase && !(ibc as UnitBase).ReachedTheExit) {
                Messenger<string, float>.Broadcast("Play_sound", "Alien_Sac_Explode_3", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        else if (ibc.MyRace == Race.PROTOS) {
            if (AudioManager.Link != null && ibc is UnitBase && !(ibc as UnitBase).ReachedTheExit) {
                Messenger<string, float>.Broadcast("Play_sound", "orbital_hit", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        CurrentModelData.StopCoroutine();
        StartCoroutine(DieDelay());
    }

    IEnumerator DieDelay() {
        if (CurrentShield != null) {
            CurrentShield.SetActive(false);
        }
        if (ShieldBar != null) {
            ShieldBar.gameObject.SetActive(false);
        }
        if (CurrentModelData != null) {
            CurrentModelData.DieStart((MyBase as UnitBase));
        }
        // Gives the death animation two seconds before the model is hidden and the owner is told
        // the death has finished.
        yield return new WaitForSeconds(2f);
        if (CurrentModelData != null) {
            GameObject go = CurrentModelData.gameObject;

            if (go != null) {
                go.SetActive(false);
            }
        }
        MyBase.DieEnd();
    }

    protected override void OnSpawnStartEvent() {
        base.OnSpawnStartEvent();
        SetDeffaultMaterial();

    }

    public void SetDeffaultMaterial() {
        if (CurrentModelData != null) {
            CurrentModelData.SetDefaultMaterial();
        }
    }

    /// <summary>
    /// Hides the previous shield and the shield bar before switching. The new shield is scaled by
    /// ShildSize times the model's x scale, so a model at scale 1.5 gets a shield 1.5 times
    /// ShildSize.
    /// </summary>
    public void SetShield(GameObject go) {
        if (CurrentShield != null) {
            CurrentShield.SetActive(false);
        }
        if (ShieldBar != null) {
            ShieldBar.gameObject.SetActive(false);
        }

        CurrentShield = go;
        CurrentShield.transform.localScale = CurrentModelData.ShildSize * CurrentModel.transform.localScale.x;
        CurrentShield.transform.localPosition = CurrentModelData.ShieldCenter;
        CurrentShield.SetActive(true);
    }

    /// <summary>
    /// Always switches to the Shield object, then shows or hides it and the bar by whether the
    /// target currently has a shield.
    /// </summary>
    public void SetShield(ElementType type) {
        if (CurrentShield != null) {
            CurrentShield.SetActive(false);
        }
        CurrentShield = Shield;
        if (CurrentShield != null) {
            CurrentShield.transform.localScale = CurrentModelData.ShildSize * CurrentModel.transform.localScale.x;
            CurrentShield.transform.localPosition = CurrentModelData.ShieldCenter;
        }

        if ((MyBase.myTarget as UnitTarget).HasShield) {
            OnShieldCreate();
        }
        else {
            OnShieldDestroyed();
        }
    }

    /// <summary>
    /// Hides every model first, then activates the first entry whose type matches, applying its
    /// canvas and model scale and the given level. With no match, it falls back to the first entry
    /// and uses that entry's own Level instead of the argument. With an empty list,
    /// CurrentModelData keeps its previous value.
    /// </summary>
    public void ActivateModel(ModelEnum type, int level = 0) {

        HpCanvas.localScale = Vector3.one;
		    foreach (var item in unitsList) {
			    if (item.model == null) {
				    continue;
			    }
			    item.model.gameObject.SetActive(false);
			  }

        find = false;
        foreach (var item in unitsList) {
            if (item.type == type) {
                CurrentModelData = item.model;
                // The canvas scale is uniform. For example, an HpCanvasModifer of 1.5 gives a
                // scale of (1.5, 1.5, 1.5).
                HpCanvas.localScale = item.HpCanvasModifer * Vector3.one;
                CurrentModelData.transform.localScale = item.modelModifer * Vector3.one;
                CurrentModelData.Level = level;
                find = true;
                break;
            }
        }

        if (!find) {
            if (unitsList.Count > 0) {
                CurrentModelData = unitsList[0].model;
                HpCanvas.localScale = unitsList[0].HpCanvasModifer * Vector3.one;
                CurrentModelData.transform.localScale  = unitsList[0].modelModifer * Vector3.one;
                CurrentModelData.Level = unitsList[0].Level;
            }
        }

        if (CurrentModelData != null) {
            CurrentModelData.gameObject.SetActive(true);
            CurrentModel = CurrentModelData.gameObject;
            
        }
    }

    protected override void Start() {
        base.Start();
        // Needs ActivateModel to have chosen a model already, because CurrentModelData is used
        // without a null check.
        CurrentModelData.ReloadModel(MyBase.SpeedFactor);
    }
}

/// <summary>
/// One selectable model entry: the model type it answers to, its model, a default level and uniform
/// scale factors for the model and the HP canvas.
/// </summary>
[System.Serializable]
class DopUnitModelData {
  public ModelEnum type;
  public UnitModelData model;
  public int Level;

  [Tooltip("просто для отоброжения в листе")]
  public string name = string.Empty;
  public float HpCanvasModifer = 1f;
  public float modelModifer = 1f;
}
