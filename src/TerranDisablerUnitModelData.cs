/*
 * Death handling skips the base: it tells the disabler, plays an explosion unless the unit reached
 * the exit, and sets an idle state.
 */
using UnityEngine;

public class TerranDisablerUnitModelData : UnitModelData{

    [SerializeField]
    private DisablerMecanim dm;

    public override void DieStart(UnitBase uBase)
    {
        dm.UnitDead();

        if (AudioManager.Link != null && !uBase.ReachedTheExit)
        {
            Messenger<string, float>.Broadcast("Play_sound", "FireExplosion6", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        if (animator == null) return;

        // Integer Random.Range excludes its upper bound, so this gives 2 or 3.
        animator.SetInteger(IdleState, Random.Range(2, 4));
    }

    public override void ReloadModel(float SpeedFactor)
    {
        base.ReloadModel(SpeedFactor);
        dm.UnitAlive();
    }


}
