/*
 * Draws one continuous laser beam from the tower to its current target for the length of an attack
 * cycle. OnAttackEvent records the target and sets shotDuration to the attack delay. Update then
 * counts it down, redrawing the beam and turning the tower each frame, and hides the beam when
 * time runs out or the target moves more than BreakRange beyond max range. A looping sound starts
 * once per beam through drawShoot and is stopped whenever the target changes or the beam ends.
 * Level-ups raise damage based on the attack-speed modules.
 */
using System;
using UnityEngine;

public class LaserTowerVisual : TowerVisual
{
    public GameObject[] LaserStart;
    public GameObject[] LaserEnd;
    public GameObject[] LaserRender;
    public GameObject[] LaserDestruction;
    public GameObject ActiveLaserStart;
    public GameObject ActiveLaserEnd;

    protected float shotDuration;
    private ITarget tempTarget;

    private const float BreakRange = 1f;

    /// <summary>
    /// Subscribes to level-ups here and unsubscribes in OnDestroy, so the handler's lifetime
    /// matches the object's.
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
    /// Sums the levels of the AttackSpeedUp modules and clamps the total to 2..10. Each level above
    /// 2 adds 7.5% of BaseDamage: a total of 6 gives (6-2)*0.075 = 0.3, so Damage grows by
    /// 0.3*BaseDamage, and totals of 10 or more give 0.6. The amount is added on top of the current
    /// Damage.
    /// </summary>
    protected virtual void SetTowerData(TowerBase tb)
    {
        var saveSpeed = 0;
        foreach (var modPI in tb.comboMods)
        {
            var res = ScriptableObjectDatabase.GetModuleS(modPI.SpriteName, modPI.level);
            if (res is AttackSpeedUp speedUp)
            {
                saveSpeed += res.level;
            }
        }

        if (saveSpeed > 10)
        {
            saveSpeed = 10;
        }

        if (saveSpeed < 2)
        {
            saveSpeed = 2;
        }
        
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((saveSpeed - 2) * 0.075f);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        shotDuration = attacker.AttackDelay;
        // Reports the connection at once, passing the shot duration and a factor of 1 with no
        // specific target.
        OnAttackConnected?.Invoke(shotDuration, 1, Vector3.zero, null);
        ActiveLaserStart.SetActive(true);
        ActiveLaserEnd.SetActive(true);
        lineRender.gameObject.SetActive(true);
    }

    private void PlaySound()
    {
        // drawShoot makes sure the start broadcast goes out only once per beam.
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
                // Stopping the sound and clearing drawShoot lets the next DrawShot send a fresh
                // start for the new target.
                tempTarget = mTarget;
                Messenger<string, float, bool>.Broadcast("PlayLoopSound", $"lightning_loop", 0.1f, false,
                    MessengerMode.DONT_REQUIRE_LISTENER);
                drawShoot = false;
            }

            // The beam holds until the target is more than 1 unit beyond MaxRange. shotDuration is
            // not counted down in this branch, so the beam comes back if the target returns while
            // time remains.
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
                ActiveLaserEnd.SetActive(false);
                lineRender.gameObject.SetActive(false);
            }
            else
            {
                DrawShot();
                pos = mTarget.GlobalPosition;
                // Flattening the look point to the tower's height keeps LookAt to a turn around Y.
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
            ActiveLaserEnd.SetActive(false);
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

        // Without AOE the beam starts at asc. With AOE it drops straight down from a point at
        // height 150 above the target.
        if (AOE <= 0)
        {
            lineRender.SetPosition(0, asc.position);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            ActiveLaserEnd.transform.position = mTarget.AttackPoint.position;
        }
        else
        {
            sky = mTarget.AttackPoint.position;
            sky.y = 150f;
            lineRender.SetPosition(0, sky);
            lineRender.SetPosition(1, mTarget.AttackPoint.position);
            ActiveLaserEnd.transform.position = mTarget.AttackPoint.position;
        }
    }

    protected override void Start()
    {
        base.Start();

        // The prefab arrays are indexed by myElement cast to int, so each needs an entry for every
        // element value. All instances start hidden until the first attack.
        ActiveLaserStart = Instantiate(LaserStart[(int) myElement], asc);
        ActiveLaserEnd = Instantiate(LaserEnd[(int)myElement], transform);
        lineRender = Instantiate(LaserRender[(int)myElement], transform).GetComponent<LineRenderer>();

        ActiveLaserStart.transform.localPosition = Vector3.zero;
        ActiveLaserStart.transform.localRotation = Quaternion.identity;
        ActiveLaserStart.SetActive(false);
        ActiveLaserEnd.SetActive(false);
        lineRender.gameObject.SetActive(false);
    }
}
