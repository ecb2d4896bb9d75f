using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Drives the walking unit from the agent's desired velocity and turns the body toward a tower
/// before both guns fire at it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class DisablerMecanim : MonoBehaviour
{
    [SerializeField]
    private Rigidbody m_Rigidbody;
    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private NavMeshAgent agent;
    [SerializeField]
    private TerranDisabler td;
    [SerializeField]
    private DisablerGunController L_Gun;
    [SerializeField]
    private DisablerGunController R_Gun;
    [SerializeField]
    private GameObject body;
    [SerializeField]
    private float m_MovingTurnSpeed = 360;
    [SerializeField]
    private float m_StationaryTurnSpeed = 180;
    [SerializeField]
    private float m_JumpPower = 12f;
    [Range(1f, 4f)] [SerializeField]
    private float m_GravityMultiplier = 2f;
    [SerializeField]
    private float m_RunCycleLegOffset = 0.2f; //specific to the character in sample assets, will need to be modified to work with others
    [SerializeField]
    private float m_MoveSpeedMultiplier = 1f;
    [SerializeField]
    private float m_AnimSpeedMultiplier = 1f;

    private const float timeToTurn = 0.7f;
    private const float k_Half = 0.5f;
    private float m_TurnAmount;
    private float m_ForwardAmount;

    void Start()
    {
        // Only the left gun's completion is listened to, so the body returns to neutral once per
        // shot, not twice.
        td.Disable += OnDisableTower;
        L_Gun.ShootCompleteEvent += OnShootComplete;
        // Rotation is frozen so physics never tips the unit; turning comes only from Rotate and
        // root motion.
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }

    private void OnDestroy()
    {
        td.Disable -= OnDisableTower;
        L_Gun.ShootCompleteEvent -= OnShootComplete;
    }

    private void OnShootComplete()
    {
        body.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), timeToTurn);
    }

    private void OnDisableTower(TowerBase tb, Action<TowerBase> disableAction)
    {
        try
        {
            // The look point keeps this unit's own height, so the body turns only around the
            // vertical axis.
            body.transform.DOLookAt(new Vector3(tb.Position.x, transform.position.y, tb.Position.z), timeToTurn).OnComplete(() =>
            {
                // Only the left gun carries the disable callback and recoil; the right gun fires
                // for show with nulls.
                L_Gun.Shoot(tb, disableAction, BodyMoveAfterShoot);
                R_Gun.Shoot(tb, null, null);
            });

        }
        catch (Exception e)
        {
            Debug.LogError($"Error in Disabler - Exception in DOTween: {e}");
            // If the tween throws, the recoil still plays so the unit does not stay frozen
            // mid-turn.
            BodyMoveAfterShoot();
        }
    }

    public void UnitDead()
    {
        L_Gun.UnitDead();
        R_Gun.UnitDead();
    }

    public void UnitAlive()
    {
        L_Gun.UnitAlive();
        R_Gun.UnitAlive();
    }

    private void BodyMoveAfterShoot()
    {
        // Recoil: slides back half a unit in 0.2 s, then returns to zero in another 0.2 s.
        body.transform.DOLocalMoveZ(-0.5f, 0.2f).OnComplete(() =>
        {
            body.transform.DOLocalMoveZ(0f, 0.2f);
        });
    }

    private IEnumerator TurnCorotine()
    {
        yield return null;
    }

    private void Update()
    {
        Move(agent.desiredVelocity);
    }

    /// <summary>
    /// Move body
    /// </summary>
    /// <param name="move"></param>
    public void Move(Vector3 move)
    {
        // Inputs longer than 1 are clamped so speed never exceeds full forward; shorter ones keep
        // their length.
        if (move.magnitude > 1f) move.Normalize();
        move = transform.InverseTransformDirection(move);
        move = Vector3.ProjectOnPlane(move, Vector3.up);
        // Turn is the signed angle in radians from forward; a target straight right gives about
        // 1.57.
        m_TurnAmount = Mathf.Atan2(move.x, move.z);
        m_ForwardAmount = move.z;
        ApplyExtraTurnRotation();
        UpdateAnimator(move);
    }

    private void UpdateAnimator(Vector3 move)
    {
        // update the animator parameters
        m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        // calculate which leg is behind, so as to leave that leg trailing in the jump animation
        var runCycle = Mathf.Repeat(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);
        // the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
        // which affects the movement speed because of the root motion.
        if (move.magnitude > 0)
        {
            // Speed is set only while moving, so a stopped unit keeps whatever speed the animator
            // had.
            m_Animator.speed = m_AnimSpeedMultiplier;
        }
    }

    /// <summary>
    /// Rotate body
    /// </summary>
    private void ApplyExtraTurnRotation()
    {
        // help the character turn faster (this is in addition to root rotation in the animation)
        float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
        // At forward 0 the turn rate is 180 deg/s, at full forward 360 deg/s, scaled by the turn
        // amount.
        transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);
    }

    public void OnAnimatorMove()
    {
        // Guards against division by zero when the game is paused.
        if (Time.deltaTime > 0)
        {
            // Turns the animation's per-frame root displacement into a velocity so the rigidbody
            // moves by root motion.
            Vector3 v = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.deltaTime;

            // we preserve the existing y part of the current velocity.
            v.y = m_Rigidbody.velocity.y;
            m_Rigidbody.velocity = v;
        }       
    }
}
