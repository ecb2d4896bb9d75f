/*
 * Disable rules whose values share signs with Direction: -1 means after reverse and +1 means after
 * forward.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}
}
