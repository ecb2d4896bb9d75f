/*
 * Abstract on-hit module type that adds no members of its own.
 */
using UnityEngine;

public abstract class KnockBackOnHit : OnHitModule
{
}
