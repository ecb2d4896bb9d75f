/*
 * Gives one shield to a living unit whose collider enters this trigger; dead units and units
 * without a target get nothing.
 */
using UnityEngine;

public class ProtossShieldCreator : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        IBaseControl unit = other?.GetComponent<IBaseControl>();
        if (unit == null)
            return;

        if (unit.myTarget == null)
            return;

        if (unit.myTarget.HP > 0)
        {
            unit.myTarget.AddShield(1);
        }
    }
}
