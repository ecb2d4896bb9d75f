/*
 * A mine that is launched disarmed, armed by Activate when it lands, and then waits until a unit
 * whose Side equals the mine's Side enters its collider, or until the owning AI raises DieStart.
 * An explosion shows an effect, runs an area attack through attacker and stuns each living target
 * in range. AfterExplode then calls the OnExplode listeners, clears them and hides the mine so it
 * can be used again. IsTriggered doubles as the arming flag: true means the mine is not armed yet
 * or is already going off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleMine : MonoBehaviour
{
    public bool InUse;

    [SerializeField] public GameObject Model;

    [SerializeField] public CapsuleCollider MyCollider;

    public int Side;

    public float CircleSpeed;

    SabateurAI ai;

    public bool IsTriggered;

    public float Delay;

    public float ExplosionDuration;

    public RelayAttacker attacker;

    [SerializeField] public ParticleSystem TriggerGlow;

    Vector3[] points;

    [SerializeField] public LineRenderer line;

    [SerializeField] public TrailRenderer trail;

    public event Action OnExplode;

    void Awake()
    {
        // The mine starts disarmed, with IsTriggered true and the collider off, until Activate
        // runs.
        MyCollider = GetComponent<CapsuleCollider>();
        IsTriggered = true;
        MyCollider.enabled = false;
    }

    public void OnTriggerEnter(Collider other)
    {
        // Contacts are ignored before arming and after the first trigger, so the countdown starts
        // only once.
        if (IsTriggered)
        {
            return;
        }

        IBaseControl ibc = other?.GetComponent<IBaseControl>();

        if (ibc == null)
            return;

        if (ibc.Side == Side)
        {
            TriggerGlow.gameObject.SetActive(true);
            IsTriggered = true;
            StartCoroutine(Boom());
        }
    }

    public void SetAi(SabateurAI towerAi)
    {
        ai = towerAi;
        // The AI's death sets the mine off through this subscription; Boom and ForceBoom remove it
        // through UnSubscribe.
        ai.DieStart += ForceBoom;

    }

    void ForceBoom()
    {
        // Boom unsubscribes before it counts down, so IsTriggered being true here means the mine
        // was never armed, and it explodes at once where it is. An armed mine instead starts the
        // normal countdown, but only if it is active.
        if (IsTriggered)
        {
            UnSubscribe();
            Explode();
            AfterExplode();
        }
        else
        {
            if (gameObject.activeInHierarchy)
            {
                TriggerGlow.gameObject.SetActive(true);
                IsTriggered = true;
                StartCoroutine(Boom());
            }
        }
    }

    IEnumerator Boom()
    {
        UnSubscribe();

        // No timer sound is played while the game is paused (timeScale 0).
        if (Time.timeScale > 0)
        {
            Messenger<string, float, float>.Broadcast("PlaySoundAtTime", "bomb_timer", 0.2f, Time.timeScale > 1 ? 2.9f : 1.9f, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        yield return new WaitForSeconds(Delay);

        Explode();

        yield return new WaitForSeconds(ExplosionDuration);

        AfterExplode();
    }

    void UnSubscribe()
    {
        if (ai != null)
        {
            ai.DieStart -= ForceBoom;
        }
    }

    void Explode()
    {
        line.enabled = false;
        Model.SetActive(false);

        EffectsVisualManager.Link.MineExplosion(transform.position, attacker.MyElementType);

        // The area attack is made at the mine's position with no single target.
        attacker.SimpleAttack(null, 0f, 1f, transform.position);

        ApplyStun();

        TriggerGlow.gameObject.SetActive(false);

        Messenger<string, float>.Broadcast("Play_sound", "mystic_explosion_nuke3", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void AfterExplode()
    {
        OnExplode.Invoke();
        // Listeners are cleared after one call, so a reused mine starts with none.
        OnExplode = null;
        gameObject.SetActive(false);
        Model.SetActive(true);
        InUse = false;
    }

    void ApplyStun()
    {
        // Layer mask 512 selects layer 9 only, and trigger colliders are ignored.
        Collider[] cols = Physics.OverlapSphere(transform.position, attacker.AOERange, 512, QueryTriggerInteraction.Ignore);
        foreach (Collider col in cols)
        {
            ITarget t = col.GetComponent<ITarget>();

            if (t != null && t.HP > 0)
            {
                ApplyStunToUnit(t);
            }
        }
    }

    void ApplyStunToUnit(ITarget t)
    {
        // When AddBuff returns null, no stun is applied.
        var buff = Buff.AddBuff(t, attacker.MyTowerBase, GetType(), (attacker.MyTowerBase as SabateurBase).StunDuration, 0, BuffTag.Control, false, false);

        if (buff != null)
        {
            // Speed is multiplied by 0.0001 and later divided by the same factor, so it returns to
            // its earlier value if nothing else changed it in between.
            buff.MyMovement.MoveSpeed *= 0.0001f;

            EffectsVisualManager.Link.AddStunVisual(t);

            buff.OnEnd += () =>
            {
                EffectsVisualManager.Link.RemoveStunVisual(t);

                buff.MyMovement.MoveSpeed /= 0.0001f;

                var buffImmunity = Buff.AddBuff(t, attacker.MyTowerBase, null, (attacker.MyTowerBase as SabateurBase).StunDuration, 0,
                    BuffTag.Control, true, false);
            };
        }
    }

    internal void Activate()
    {
        IsTriggered = false;
        // The trigger radius equals the attack area, so a unit sets the mine off as soon as it is
        // inside the blast range.
        MyCollider.radius = attacker.AOERange;
        MyCollider.enabled = true;
        DrawCircle(attacker.AOERange);
    }

    public void DrawCircle(float Range)
    {
        line.enabled = true;
        // The circle uses 36 points, 10 degrees apart, placed around the mine's world position at
        // the given range.
        points = new Vector3[36];
        for (int i = 0; i < 36; ++i)
        {
            points[i] = new Vector3(Mathf.Sin(Mathf.Deg2Rad * 10 * i), 0, Mathf.Cos(Mathf.Deg2Rad * 10 * i)) * Range + transform.position;
        }
        line.SetPositions(points);
    }
}
