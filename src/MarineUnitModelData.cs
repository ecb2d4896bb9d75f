/*
 * When a unit dies without having reached the exit, plays one of three death sounds chosen at
 * random. It then sets a random death pose on the animator, if one exists.
 */
using UnityEngine;

public class MarineUnitModelData: UnitModelData
{
    public override void DieStart(UnitBase uBase)
    {
        if (AudioManager.Link != null && uBase.ReachedTheExit == false)
        {
            // One roll chooses exactly one sound: below 0.33 the first, from 0.33 to 0.66 the
            // second, above 0.66 the third.
            var chance = Random.value;
            if (chance < 0.33f)
            {
                Messenger<string, float>.Broadcast("Play_sound", "m08_death_short_04", 0.07f, MessengerMode.DONT_REQUIRE_LISTENER);
            }
            if (chance >= 0.33f && chance <= 0.66f)
            {
                Messenger<string, float>.Broadcast("Play_sound", "Male_Pain_28", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
            }
            if (chance > 0.66f)
            {
                Messenger<string, float>.Broadcast("Play_sound", "Male_Pain_64", 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        
        if (animator == null)
        {
            return;
        }
        // The integer Random.Range excludes its upper bound, so the state is 2, 3, 4 or 5.
        animator.SetInteger(IdleState, Random.Range(2, 6));
    }
}
