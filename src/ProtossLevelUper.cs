/*
 * When a unit enters the trigger, replaces its stats with the stronger variant if one exists. The
 * unit keeps its health fraction, souls, shield count and exit-bound movement.
 */
using UnityEngine;

public class ProtossLevelUper : MonoBehaviour
{
    private float k;
    private UnitStats stat;
    private UnitTarget target;
    private int count;
    private bool moveToExit = false;
    private int countSoul = 0;

    private void OnTriggerEnter(Collider other)
    {
        UnitBase unit = other?.GetComponent<UnitBase>();
        if (unit == null)
            return;

        if (unit.myTarget == null)
            return;

        if (unit.myTarget.HP <= 0)
            return;

        // k holds HP over MaxHP as read before Init and is applied to the new MaxHP after it, so
        // 0.25 of a new 200 gives 50.
        k = unit.myTarget.HP/unit.myTarget.MaxHP;

        stat = UnitsClassScriptableObject.Link.GetStrongerUnit(unit.GetStats);

        if (stat != null)
        {
            target = (UnitTarget)unit.myTarget;
            moveToExit = unit.IsExitMove;
            countSoul = unit.Soul;
            count = target != null && target.HasShield ? target.ShieldCount : 0;
            // Everything the unit must keep is read into fields before this call and re-applied
            // after it, in that order.
            unit.Init(stat, unit.WaveNum, false);
            unit.myTarget.HP = unit.myTarget.MaxHP*k;
            if (countSoul > 0)
            {
                for (int i = 0; i < countSoul; i++)
                {
                    ((UnitTarget)unit.myTarget).AddSoul();
                }
            }
            if(moveToExit)
                unit.MoveToExit();
            
            if(count > 0)
                unit.myTarget.AddShield(count);

            if (unit.myVisual != null)
            {
                unit.myVisual.SetDeffaultMaterial();
            }
        }
    }
}
