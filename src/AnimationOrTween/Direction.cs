/*
 * Play directions: Reverse is -1, Toggle is 0 and Forward is +1, so the sign carries the
 * direction.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}
}
