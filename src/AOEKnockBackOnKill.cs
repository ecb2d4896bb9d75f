/// <summary>
/// Marks knock-back on-kill modules; SumEffects skips KnockBackOnHit when one is present.
/// </summary>
public abstract class AOEKnockBackOnKill : AOEOnKillModule
{
}
