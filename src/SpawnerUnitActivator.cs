/*
 * A trigger zone that makes units attackable when they enter it. When a unit in exit mode leaves,
 * it instead gets an immortality buff and is made unattackable. Colliders without IBaseControl,
 * non-units and units without a target are ignored.
 */
using UnityEngine;

public class SpawnerUnitActivator : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        Activate(other, false);
    }

    public void OnTriggerExit(Collider other)
    {
        Activate(other, true);
    }

    private void Activate(Collider other, bool isExit)
    {
        if (other != null)
        {
            IBaseControl control = other.GetComponent<IBaseControl>();
            if (control != null)
            {
                UnitBase unit = control as UnitBase;
                if (unit != null)
                {
                    if (control.myTarget == null)
                    {
                        return;
                    }
                    // An exit by a unit not in exit mode re-enables attack, the same as entering.
                    if (isExit && unit.IsExitMove)
                    {
                        AddShield(control as UnitBase);
                    }
                    else
                    {
                        control.myTarget.EnabledToAttack = true;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("(other == null)");
        }
    }

    private void AddShield(UnitBase unit)
    {
        // The buff is keyed to this component's type with a value of 100. Attack is disabled only
        // when AddBuff actually returned a buff.
        Buff buf = Buff.AddBuff(unit.myTarget, null, this.GetType(), 100f, 1, BuffTag.Immortality, false, false);
        if (buf != null)
        {
            unit.myTarget.EnabledToAttack = false;
        }
    }
}
