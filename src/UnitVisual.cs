/*
 * Base visual for a unit whose controller (IBaseControl) sits two levels up the hierarchy. Awake
 * finds that controller, registers this visual and its attack point with it, and makes sure an HP
 * bar exists. Start subscribes to the controller's events. An attack turns MoveTower toward the
 * target and runs ShowShoot, which briefly shows an AOE sphere, plays a sound and calls the hit
 * callback. Spawn start reloads and reports SpawnEnd a frame later, while die start reports DieEnd
 * and unsubscribes. Subclasses override the virtual handlers.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitVisual : MonoBehaviour, IUnitVisual {
    public GameObject CurrentModel;

    /// <summary>
    /// Width of the hit sphere in ShowShoot; 0 disables the sphere.
    /// </summary>
    [HideInInspector] public float AOE;
    [HideInInspector] public Material AoeMAt;

    private GameObject cameraUI;

    protected const float epsilon = 0.01f;

    private IBaseControl _myBase;

    private GameObject CritLabelGO;

    [SerializeField] protected HPBarController HpBar;
    [SerializeField] protected Transform asc;

    public GameObject MyGameObject {
        get { return gameObject; }
    }

    public GameObject RootObject {
        get { return transform.parent.gameObject; }
    }

    [SerializeField] private CapsuleCollider _visualCollider;

    /// <summary>
    /// Looks up the controller on the grandparent the first time it is needed, and again whenever
    /// the field is null. Unity's Equals(null) check skips the lookup on a destroyed transform.
    /// </summary>
    protected IBaseControl MyBase {
        get {
            if (_myBase == null && !transform.Equals(null))
                _myBase = transform?.parent?.parent?.GetComponent<IBaseControl>();

            return _myBase;
        }
        set { _myBase = value; }
    }

    [SerializeField]
    protected Transform MoveTower;

    [HideInInspector] public float DefaultAttackTime;
    public static float alpha = 1.57079632f;

    public CapsuleCollider VisualCollider {
        get { return _visualCollider; }
        set { _visualCollider = value; }
    }

    public virtual void AddEffect(Buff buff) {
    }

    protected Vector3 UpDirection;
    protected Tweener lookTweener;

    protected Queue<Action<float, float, Vector3, ITarget>> OnAttackConnectedQueue =
            new Queue<Action<float, float, Vector3, ITarget>>();

    /// <summary>
    /// Loads the crit label prefab and recentres the visual. It builds an HP bar if none exists,
    /// placed differently from the one in OnLoad, and copies the walk speed.
    /// </summary>
    public virtual void Init(UnitVisualStats stats) {
        Debug.LogError("Init");
        CritLabelGO =
                Resources.Load("CritLabel", typeof(GameObject)) as
                        GameObject;

        transform.localPosition = Vector3.zero;

        if (HpBar == null) {
            GameObject go = Resources.Load("Models\\hpBar") as GameObject;

            Debug.LogError(" go " + (go == null));

            go = Instantiate(go);
            go.transform.parent = transform.parent;
            go.transform.rotation = Quaternion.identity;
            go.transform.localPosition = new Vector3(0f, 0, -150);
            go.transform.localScale = Vector3.one * 0.1f;

            HpBar = go.GetComponent<HPBarController>();
            HpBar.Value = 1;
        }

        if (_visualCollider == null) {
            _visualCollider = GetComponent<CapsuleCollider>();
        }

        WalkSpeed = stats.WalckSpeed;
    }

    private float hpFactor;

    #region Запись выстрела и спавна

    private IAttacker attacker;
    protected ITarget mTarget;

    [HideInInspector] public bool drawShoot = false;
    [HideInInspector] public float WalkSpeed = 1;

    [SerializeField]
    protected LineRenderer lineRender;

    #endregion

    #region Уничтожение

    /// <summary>
    /// OnDieStartEvent also calls this, so the cleanup can run twice. Removing a handler that is
    /// not subscribed has no effect, and clearing MyBase does not stop the getter from finding the
    /// controller again.
    /// </summary>
    protected virtual void OnDestroy() {
        DisableHpBar();
        UnSubscribe();
        MyBase = null;
    }

    protected virtual void UnSubscribe() {
        if (MyBase != null) {
            MyBase.BaseAttackStartEvent -= OnAttackEvent;
            MyBase.DieStartEvent -= OnDieStartEvent;
            MyBase.SpawnStartEvent -= OnSpawnStartEvent;
            MyBase.IJustHaveMadenCrit -= Write;
            MyBase.IJustHaveEvaded -= Write;
            MyBase.TakeDamageEvent -= OnTakeDamage;
        }
    }

    #endregion

    #region Установка новой модели

    /// <summary>
    /// Destroys the previous model before spawning the new one as a child, so only one model exists
    /// under this object.
    /// </summary>
    protected virtual void SetNewModel(GameObject newModel) {
        if (CurrentModel != null) {
            Destroy(CurrentModel);
        }

        CurrentModel = Instantiate(newModel, transform);
    }

    #endregion

    #region Подгрузка

    /// <summary>
    /// Sets up DOTween without recycling, with safe mode on, logging only errors, before OnLoad may
    /// create tweens.
    /// </summary>
    protected virtual void Awake() {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        OnLoad();
    }

    /// <summary>
    /// Runs from Awake and again from each spawn start, so the visual re-registers with its
    /// controller every spawn.
    /// </summary>
    protected virtual void OnLoad() {
        if (MyBase == null &&
            transform.parent != null &&
            transform.parent.parent != null) {
            MyBase = transform.parent.parent.GetComponent<IBaseControl>();
        }

        MyBase.SetUnitVisual(this);
        MyBase.SetAttackPoint(asc);

        #region HpBar

        if (HpBar == null) {
            GameObject go = Resources.Load("Models\\hpBar") as GameObject;
            go = Instantiate(go);
            go.transform.parent = transform.parent;
            go.transform.rotation = Quaternion.identity;
            go.transform.localPosition = new Vector3(0, 3f, 0f);
            go.transform.localScale = Vector3.one * 0.1f;

            HpBar = go.GetComponent<HPBarController>();
        }

        if (HpBar != null) {
            HpBar.Value = 1;
        }

        #endregion
    }

    protected virtual void Start() {
        AddEvents();
    }

    #endregion

    #region Вывод сообщения

    public void Write(string labeltext) {
        if (CritLabelGO != null) {
            GameObject label = NGUITools.AddChild(cameraUI, CritLabelGO);
        }
        else {
            Debug.LogError("Criit label == null");
        }
    }

    /// <summary>
    /// Shows the crit effect on this object; the damage value is not used.
    /// </summary>
    public void Write(int Damage) {
        EffectsVisualManager.Link.ShowCrit(
                gameObject
        );
    }

    #endregion

    #region Работа с событиями

    protected virtual void AddEvents() {
        if (MyBase != null) {
            MyBase.BaseAttackStartEvent += OnAttackEvent;
            MyBase.DieStartEvent += OnDieStartEvent;
            MyBase.SpawnStartEvent += OnSpawnStartEvent;
            MyBase.IJustHaveMadenCrit += Write;
            MyBase.IJustHaveEvaded += Write;
            MyBase.TakeDamageEvent += OnTakeDamage;
        }
    }

    #endregion

    /// <summary>
    /// Removes the part of the direction along UpDirection so the turn stays in the horizontal
    /// plane: with Up (0,1,0), (3,2,4) becomes (3,0,4). A result of zero returns null. A turn above
    /// 90 degrees is instant; smaller turns take 0.1 seconds.
    /// </summary>
    protected virtual Tweener LookAt(Vector3 direction, bool isAttack = false) {
        if (lookTweener == null || lookTweener.IsComplete() || isAttack) {
            if (lookTweener != null) {
                lookTweener.Kill();
            }

            Vector3 lookCame = direction - Vector3.Dot(UpDirection, direction) * UpDirection;

            if (lookCame == Vector3.zero) {
                return null;
            }

            var rotateSpeed = Quaternion.Angle(
                    MoveTower.rotation,
                    Quaternion.LookRotation(
                            lookCame,
                            UpDirection));
            return MoveTower.DORotateQuaternion(
                                    Quaternion.LookRotation(
                                            lookCame,
                                            UpDirection),
                                    rotateSpeed > 90 ? 0 : 0.1f);
        }

        return null;
    }

    /// <summary>
    /// Damage of type TIME and damage taken while inactive in the hierarchy do not animate.
    /// </summary>
    public virtual void OnTakeDamage(int damage, DamageType type) {
        if (type != DamageType.TIME && gameObject.activeInHierarchy) {
            DamageAnimation();
        }
    }


    /// <summary>
    /// Clamps the HP ratio for the bar: below 0.01 shows 0, above 0.99 shows 1, and otherwise the
    /// ratio is shown as is, so 45 of 50 HP shows 0.9.
    /// </summary>
    public virtual void DamageAnimation() {
        if (HpBar != null &&
            MyBase != null &&
            MyBase.myTarget != null) {
            hpFactor = MyBase.myTarget.HP / MyBase.myTarget.MaxHP;
            HpBar.Value = hpFactor > epsilon ? (hpFactor > 0.99f ? 1 : hpFactor) : 0;
        }

        if (MyBase.myTarget.IsInvisible)
            return;
    }

    protected void DisableHpBar() {
        if (HpBar != null) HpBar.gameObject.SetActive(false);
    }

    protected void EnableHpBar() {
        if (HpBar != null) HpBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reports DieEnd at once, then runs the destroy cleanup (hide the bar, unsubscribe) without
    /// destroying the GameObject.
    /// </summary>
    protected virtual void OnDieStartEvent(IBaseControl ibc) {
        MyBase.DieEnd();
        OnDestroy();
    }

    /// <summary>
    /// Passes directions from this unit to the target, as the base LookAt expects.
    /// </summary>
    protected virtual void OnAttackEvent(
            IAttacker attacker,
            Vector3 point,
            ITarget target,
            Action<float, float, Vector3, ITarget> OnAttackConnected) {
        if (target != null) {
            LookAt(target.GlobalPosition - transform.position, true);
        }
        else if ((point - transform.position).magnitude > epsilon) {
            LookAt(point - transform.position, true);
        }

        StartCoroutine(ShowShoot(
                attacker,
                target,
                OnAttackConnected
        ));
    }


    /// <summary>
    /// Waits until the end of the frame. It then shows an AOE sphere scaled (AOE, 2, AOE) at the
    /// target, flags the shot for 0.1 seconds and plays a sound. The hit callback runs with fixed
    /// values before the wait, not after it.
    /// </summary>
    protected virtual IEnumerator ShowShoot(
            IAttacker attacker,
            ITarget pos,
            Action<float, float, Vector3, ITarget> OnAttackConnected) {
        yield return new WaitForEndOfFrame();

        GameObject go = null;

        if (AOE > 0 && pos != null) {
            go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            go.GetComponent<Renderer>().material = AoeMAt;
            go.transform.position = pos.GlobalPosition;
            go.transform.localScale = new Vector3(AOE, 2, AOE);
        }

        this.attacker = attacker;
        mTarget = pos;
        drawShoot = true;
        Messenger<string, float>.Broadcast(
                "Play_sound", "plane_red_explo", 0.1f,
                MessengerMode.DONT_REQUIRE_LISTENER);

        OnAttackConnected?.Invoke(0, 1, Vector3.zero, null);
        yield return new WaitForSeconds(0.1f);

        if (go != null) {
            Destroy(go);
        }

        drawShoot = false;
    }

    /// <summary>
    /// Re-runs OnLoad so the visual and HP bar are registered again, then reports SpawnEnd after
    /// one frame.
    /// </summary>
    protected virtual void OnSpawnStartEvent() {
        OnLoad();
        StartCoroutine(StartDelay());
    }

    protected virtual IEnumerator StartDelay() {
        yield return new WaitForEndOfFrame();

        if (MyBase != null) {
            MyBase.SpawnEnd();
        }
    }
}
