/*
 * Changes the speed of movers that enter its trigger and restores it when they leave or start to
 * die. Entry multiplies MoveSpeed by 1 plus speedChangePercent and records the mover in baseSpeed.
 * Exit or death divides by the same value and removes the record, so the two changes cancel while
 * the percent stays the same.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Замедляет юнитов проходящих через него
/// </summary>
public class SpeedBlock : MonoBehaviour
{
    [SerializeField]
    private float speedChangePercent;

    private Dictionary<IMovement, float> baseSpeed = new Dictionary<IMovement, float>();
        
    private void OnTriggerEnter(Collider other)
    {
        IMovement move = other.GetComponent<IMovement>();
        IBaseControl bc = other.GetComponent<IBaseControl>();
        if (move != null)
        {
            if (bc != null)
            {
                bc.DieStartEvent += OnTargetDie;
            }
            // Adding a mover that is already recorded throws ArgumentException before its speed is
            // changed.
            baseSpeed.Add(move, move.MoveSpeed * speedChangePercent);
            move.MoveSpeed *= (1 + speedChangePercent);           
        }
    }

    private void OnTargetDie(IBaseControl unitbase)
    {
        unitbase.DieStartEvent -= OnTargetDie;
        var move = unitbase.gameObject.GetComponent<IMovement>();
        if (move != null)
        {
            this.RemoveMovement(move);
        }
    }

    /// <summary>
    /// Speed is restored only for recorded movers. A mover already removed on death is not divided
    /// again when it exits; an unknown mover is only logged.
    /// </summary>
    void RemoveMovement(IMovement movement)
    {
        if (this.baseSpeed.ContainsKey(movement))
        {
            movement.MoveSpeed /= (1 + speedChangePercent);
            this.baseSpeed.Remove(movement);
        }
        else
        {
            Debug.Log("unknown exiter");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        IMovement move = other.GetComponent<IMovement>();
        IBaseControl bc = other.GetComponent<IBaseControl>();

        if (move != null)
        {
            if (bc != null)
            {
                bc.DieStartEvent -= OnTargetDie;
            }
            this.RemoveMovement(move);
        }
    }
}
