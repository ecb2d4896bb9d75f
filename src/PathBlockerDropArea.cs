/*
 * A drop area that skips the base Awake, obstacle, click and drop behaviour. It turns visibility
 * changes into calls to BlockBlocker.
 */
using UnityEngine;


public class PathBlockerDropArea : DropArea
{
    public System.Action<bool> BlockBlocker;

    public override void SetObstacle(bool enable, bool sendMessage)
    {

    }

    public override void Awake()
    {
        return;
    }
    public override void SetVisibleState(DropAreaViewState state)
    {
        // Repeated states are ignored, so BlockBlocker fires only on a change. The new state is
        // stored even when no one is subscribed.
        if (state == myState) return;

        myState = state;
        switch (state)
        {
            // UNAVALEBLE passes true and VISIBLE passes false. Other states send nothing.
            case DropAreaViewState.UNAVALEBLE:
                {
                    if (BlockBlocker == null) return;
                    BlockBlocker(true);
                    break;
                }
            case DropAreaViewState.VISIBLE:
                {
                    if (BlockBlocker == null) return;
                    BlockBlocker(false);
                    break;
                }
        }
    }

    protected override void OnClick()
    {

    }

    protected override void OnDrop()
    {

    }
}
