/*
 * Abstract on-hit buff module type that adds no members of its own.
 */
using UnityEngine;

public abstract class Infest : OnHitBuffModule
{
}
