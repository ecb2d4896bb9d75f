/*
 * Twin-beam laser tower: it follows the same attack-cycle, range-break and loop-sound logic as the
 * single-beam laser. A second start effect and a second beam run from DopAttackPoint, and every
 * show or hide step switches both beams together. Level-ups count both attack-speed and level-up
 * modules, with a wider clamp.
 */
using System;
using UnityEngine;

public class LaserTowerVisualV2 : TowerVisual
{
    public GameObject[] LaserStart;
    public GameObject[] LaserEnd;
    public GameObject[] LaserRender;
    public GameObject[] LaserDestruction;
    public GameObject ActiveLaserStart;
    public GameObject ActiveLaserStart2;
    public GameObject ActiveLaserEnd;
    public GameObject RadarDishModel;
    /// <summary>
    /// Origin of the second beam; in Start the second start effect is parented to it.
    /// </summary>
    [SerializeField]
    private Transform DopAttackPoint;
    [SerializeField]
    protected LineRenderer DopLineRender;
    
    private float shotDuration;
    private ITarget tempTarget;

    private const float BreakRange = 1f;

    /// <summary>
    /// Subscribes here and unsubscribes in OnDestroy, tying the level-up handler to the object's
    /// lifetime.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        MyBase.OnLevelUpEvent += LevelUp;
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        MyBase.OnLevelUpEvent -= LevelUp;
    }

    private void LevelUp(TowerBase tb)
    {
        if (tb != null)
        {
            SetTowerData(tb);
        }
    }

    /// <summary>
    /// Sums the levels of the AttackSpeedUp and LevelUp modules and clamps the total to 3..15. A
    /// total of 9 adds (9-3)*0.075 = 0.45 of BaseDamage, and 15 or more adds 0.9. The amount is
    /// added on top of the current Damage.
    /// </summary>
    private void SetTowerData(TowerBase tb)
    {
        int lvl = 0;
        foreach (var modPI in tb.comboMods)
        {
            var res = ScriptableObjectDatabase.GetModuleS(modPI.SpriteName, modPI.level);
            // global:: is needed because this class's own LevelUp method would otherwise hide the
            // LevelUp type.
            if (res is AttackSpeedUp || res is global::LevelUp)
            {
                lvl += res.level;
            }
        }

        if (lvl > 15)
        {
            lvl = 15;
        }
        
        if (lvl < 3)
        {
            lvl = 3;
        }
        
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((lvl - 3) * 0.075f);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        shotDuration = attacker.AttackDelay;
        // Reports the connection at once with the shot duration and a factor of 1, before the
        // beams are shown.
        OnAttackConnected?.Invoke(shotDuration, 1, Vector3.zero, null);
        ActiveLaserStart.SetActive(true);
        ActiveLaserStart2.SetActive(true);
        ActiveLaserEnd.SetActive(true);
        DopLineRender.gameObject.SetActive(true);
        lineRender.gameObject.SetActive(true);
    }

    private void PlaySound()
    {
        // drawShoot limits the start broadcast to once per beam; Update clears it whenever a stop
        // is sent.
        if (!drawShoot)
        {
            drawShoot = true;
            Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, true,
                MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    private Vector3 pos;

    private void Update()
    {
        if (shotDuration > 0)
        {
            //update attack sound if new target is found
            if (drawShoot && tempTarget != mTarget)
            {
                // A new target resets the sound: sending stop and clearing drawShoot makes the
                // next DrawShot restart it.
                tempTarget = mTarget;
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, false,
                    MessengerMode.DONT_REQUIRE_LISTENER);
                drawShoot = false;
            }

            // shotDuration only counts down while the target is within MaxRange plus 1. Beyond
            // that both beams hide, but they return if the target comes back before time runs out.
            if ((mTarget.GlobalPosition - MyBase.GlobalPosition).magnitude > MyBase.MyAttackers[0].MaxRange + BreakRange)
            {
                if (drawShoot)
                {
                    tempTarget = null;
                    Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, false,
                        MessengerMode.DONT_REQUIRE_LISTENER);
                    drawShoot = false;
                }

                ActiveLaserStart.SetActive(false);
                ActiveLaserStart2.SetActive(false);
                ActiveLaserEnd.SetActive(false);
                DopLineRender.gameObject.SetActive(false);
                lineRender.gameObject.SetActive(false);
            }
            else
            {
                DrawShot();
                pos = mTarget.GlobalPosition;
                // Keeping the look point at the tower's height limits LookAt to a turn around Y.
                pos.y = MoveTower.position.y;
                MoveTower.LookAt(pos, Vector3.up);
                shotDuration -= Time.deltaTime;
            }
        }
        else
        {
            if (drawShoot)
            {
                tempTarget = null;
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, false,
                    MessengerMode.DONT_REQUIRE_LISTENER);
                drawShoot = false;
            }

            ActiveLaserStart.SetActive(false);
            ActiveLaserStart2.SetActive(false);
            ActiveLaserEnd.SetActive(false);
            DopLineRender.gameObject.SetActive(false);
            lineRender.gameObject.SetActive(false);
        }
    }
    

    private const float textureScrollSpeed = 8f;
    private const float textureLengthScale = 3f;
    private Vector2 textureOffset;
    private Vector3 sky;

    private void DrawShot()
    {
        PlaySound();

        // Without AOE each beam starts at its own muzzle, asc or DopAttackPoint. With AOE both
        // start at the same point 150 units up, directly above the target, so they overlap.
        if (AOE <= 0)
        {
            lineRender.SetPosition(0, asc.position);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            DopLineRender.SetPosition(0, DopAttackPoint.position);
            DopLineRender.SetPosition(1, mTarget.AttackPoint.position);
            ActiveLaserEnd.transform.position = mTarget.AttackPoint.position;
        }
        else
        {
            sky = mTarget.AttackPoint.position;
            sky.y = 150f;
            lineRender.SetPosition(0, sky);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            DopLineRender.SetPosition(0, sky);
            DopLineRender.SetPosition(1, mTarget.AttackPoint.position);
            ActiveLaserEnd.transform.position = mTarget.AttackPoint.position;
        }
    }

    protected override void Start()
    {
        base.Start();

        ActiveLaserStart = Instantiate(LaserStart[(int) myElement], asc);
        // Both start effects use the same element prefab, each parented to its own muzzle. Like
        // the other arrays, LaserStart must have an entry for every element index.
        ActiveLaserStart2 = Instantiate(LaserStart[(int) myElement], DopAttackPoint);
        ActiveLaserEnd = Instantiate(LaserEnd[(int) myElement], transform);
        lineRender = Instantiate(LaserRender[(int) myElement], transform).GetComponent<LineRenderer>();
        DopLineRender = Instantiate(LaserRender[(int) myElement], transform).GetComponent<LineRenderer>();

        ActiveLaserStart.transform.localPosition = Vector3.zero;
        ActiveLaserStart.transform.localRotation = Quaternion.identity;
        ActiveLaserStart.SetActive(false);

        ActiveLaserStart2.transform.localPosition = Vector3.zero;
        ActiveLaserStart2.transform.localRotation = Quaternion.identity;
        ActiveLaserStart2.SetActive(false);

        ActiveLaserEnd.SetActive(false);
        lineRender.gameObject.SetActive(false);
        DopLineRender.gameObject.SetActive(false);
    }
}
