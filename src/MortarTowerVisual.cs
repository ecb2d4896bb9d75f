/*
 * Turns a mortar attack into a lobbed shot. OnAttackEvent queues the hit callback, works out a
 * pitch angle and the middle and end points of the arc, and turns MoveTower and MoveGun. When the
 * turn completes, OnAttackAligned calls Shoot. Shoot takes a pooled projectile and explosion pair,
 * flies the projectile along the points, and runs the dequeued callback at impact. Each level-up
 * event from MyBase re-runs SetTowerData, which adds the DamageUp bonuses.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MortarTowerVisual : TowerVisual
{
    #region Fields

    public string AttackTrigger = "AttackState";
    public Transform AttackPoint2;
    public Transform AttackPoint3;
    public Animator MyAnimator;
    public Transform MoveGun;
    public GameObject[] MuzzleFlashPrefab;
    public GameObject[] ProjectilePrefab;
    public GameObject[] ExplosionPrefab;

    /// <summary>
    /// Projectiles and Explosions are paired by index and are inserted into together in Shoot, so
    /// the two lists must stay the same length. projectileCounter picks the pair to use next.
    /// </summary>
    public List<GameObject> Projectiles = new List<GameObject>();
    public List<GameObject> Explosions = new List<GameObject>();
    public GameObject ActiveMuzzleFlash;
    public float H0, k;
    public float duration;
    private float distance;
    /// <summary>
    /// Shoot writes the start point just before it builds the path. OnAttackEvent writes the middle
    /// and end points.
    /// </summary>
    private Vector3[] points = new Vector3[3];

    private int projectileCounter;

    private Vector3 AttackPointOffset;

    private Sequence shootSequence;

    private const float ExplosionDeactivateDelay = 2;
    private const float ProjectileDeactivationDelay = 0.5f;

    #endregion

    #region Unity events

    private void Awake ()
    {
        base.Awake ();
        // SetTowerData adds onto the current Damage and AOERange rather than resetting them, so
        // its bonuses build on each other over repeated level-ups.
        MyBase.OnLevelUpEvent +=LevelUp;
    }

    private void OnDestroy ()
    {
        base.OnDestroy ();
        MyBase.OnLevelUpEvent -=LevelUp;
    }

    #endregion

    #region Methods

    protected void LevelUp (TowerBase tb)
    {
        if (tb != null)
            SetTowerData (tb);
    }

    /// <summary>
    /// Sums the levels of every DamageUp module and picks a row. Damage rises by a share of
    /// BaseDamage, and AOERange by a share of its own current value. For example, a sum of 6 with
    /// BaseDamage 100 and AOERange 4 adds 15 damage and makes the range 4.6. Sums 0 to 2 add
    /// nothing and 3 adds damage only. Any other sum, such as 11, falls to default and gets 30
    /// percent for both.
    /// </summary>
    protected virtual void SetTowerData (TowerBase tb)
    {
        var damageLvl = 0;
        foreach (var mod in tb.comboMods) {
            var modul = ScriptableObjectDatabase.GetModuleS (mod.SpriteName, mod.level);
            if (modul is DamageUp)
                damageLvl += modul.level;
        }

        switch (damageLvl) {
        case 10:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 30 * 0.01f;
            break;
        case 9:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 22.5f * 0.01f;
            break;
        case 8:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 22.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 22.5f * 0.01f;
            break;
        case 7:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 22.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 15f * 0.01f;
            break;
        case 6:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 15f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 15 * 0.01f;
            break;
        case 5:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 15f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 7.5f * 0.01f;
            break;
        case 4:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 7.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 7.5f * 0.01f;
            break;
        case 3:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 7.5f * 0.01f;
            break;
        case 2:
            break;
        case 1:
        case 0:
            break;
        default:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 30 * 0.01f;
            break;
        }
    }

    protected override void Start ()
    {
        base.Start ();
        distance = (AttackPoint2.position - asc.position).magnitude;
        ActiveMuzzleFlash = Instantiate (MuzzleFlashPrefab[(int)myElement], AttackPoint2.position,
            AttackPoint2.rotation, AttackPoint2);
        ActiveMuzzleFlash.SetActive (false);
    }

    protected override void OnAttackEvent (IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        if (lookTweener != null)
            lookTweener.Complete ();

        ActiveMuzzleFlash.SetActive (false);
        mTarget = target;
        // Shoot takes the callbacks out one per shot in the order they were queued, so each shot
        // reports to its own attack only while every attack leads to one Shoot.
        OnAttackConnectedQueue.Enqueue (OnAttackConnected);

        var dir = (mTarget.GlobalPosition - transform.position).normalized;
        var offsetPos = asc.transform.position + dir * AttackPointOffset.x;
        offsetPos.y += AttackPointOffset.y;

        // Closer targets get a steeper pitch. With H0 50 and k 2, a target 10 units away gives 30
        // degrees. One 25 units away gives 0, which is clamped to 10.
        var angle = H0 - k * (mTarget.GlobalPosition - transform.position).magnitude;
        angle = Mathf.Clamp (angle, 10, 50);

        // The control point sits two thirds of the way to the target. Its height adds three terms:
        // the Start distance times the sine of the angle, the tangent of the angle times two
        // thirds of the distance to the target, and the y values of the tower and asc. At 45
        // degrees and 9 units away, the tangent term adds 6.
        points[1] = transform.position + (mTarget.GlobalPosition - transform.position) / 3 * 2;
        points[1].y = transform.position.y + asc.position.y + distance * Mathf.Sin (angle * Mathf.Deg2Rad) +
                      Mathf.Tan (angle * Mathf.Deg2Rad) * (mTarget.GlobalPosition - transform.position).magnitude / 3 *
                      2;

        points[2] = mTarget.AttackPoint.position;

        lookTweener = MoveTower.DOLookAt (target.GlobalPosition, 250, AxisConstraint.Y)
            .SetSpeedBased ()
            .OnComplete (OnAttackAligned);

        MoveGun.DOLocalRotate (new Vector3 (-angle, 0, 0), 250, RotateMode.Fast)
            .SetSpeedBased ();
    }

    protected virtual void OnAttackAligned ()
    {
        Shoot ();
        MyAnimator.SetTrigger (AttackTrigger);
    }

    public void Shoot ()
    {
        ActiveMuzzleFlash.SetActive (true);

        // A new pair is inserted at projectileCounter when the pool is empty or the pair there is
        // still active, which shifts the busy pair up one index. For example, with one busy pair
        // at 0, the new pair takes 0 and the old one moves to 1. The counter then advances to 1,
        // and that pair is reused if it has gone inactive.
        if (Projectiles.Count == 0 || Projectiles[projectileCounter].activeInHierarchy ||
            Explosions[projectileCounter].activeInHierarchy)
        {
            Projectiles.Insert
                (projectileCounter, Instantiate
                    (ProjectilePrefab[(int)myElement], asc.transform.position,
                        asc.transform.rotation, GameObject.Find ("UnitsMap").transform));
            Explosions.Insert (projectileCounter,
                Instantiate (ExplosionPrefab[(int)myElement], GameObject.Find ("UnitsMap").transform));
            Explosions[projectileCounter].SetActive (false);
        }

        // The sequence runs the flight for duration seconds, the impact callback, 0.5 s before the
        // projectile hides, then 2 s more before the explosion hides. The pair counts as busy for
        // duration plus 2.5 s.
        var tween = DOTween.Sequence ();
        var currentExplosion = Explosions[projectileCounter];
        var currentProjectile = Projectiles[projectileCounter];

        currentProjectile.transform.position = AttackPoint2.transform.position;
        currentProjectile.transform.rotation = AttackPoint2.transform.rotation;
        currentProjectile.SetActive (true);

        points[0] = AttackPoint2.position;

        var OnAttackConnected = OnAttackConnectedQueue.Count > 0 ? OnAttackConnectedQueue.Dequeue () : null;
        currentExplosion.transform.position = points[points.Length - 1];

        Messenger<string, float>.Broadcast ("Play_sound", "mystic_shoot_nuke", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);

        tween.Append (currentProjectile.transform.DOPath (points, duration, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetEase (Ease.OutQuad)
            .OnComplete (() => {
                Messenger<string, float>.Broadcast ("Play_sound", "mystic_explosion_nuke3", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
                currentExplosion.SetActive (true);
                OnAttackConnected?.Invoke (0, 1, currentExplosion.transform.position, null);
            }).Pause ());

        tween.AppendInterval (ProjectileDeactivationDelay);
        tween.AppendCallback (() => { currentProjectile.SetActive (false); });

        tween.AppendInterval (ExplosionDeactivateDelay);
        tween.AppendCallback (() => { currentExplosion.SetActive (false); });

        tween.Play ();

        // Advances round-robin and wraps to 0 after the last index, so with 3 pairs the counter
        // goes 0, 1, 2, 0.
        projectileCounter = projectileCounter >= Projectiles.Count - 1 ? projectileCounter = 0 : projectileCounter + 1;
    }

    #endregion
}
