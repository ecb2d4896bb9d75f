/*
 * Abstract OnKillModule subtype that declares no members of its own.
 */
using UnityEngine;

public abstract class RaiseDead : OnKillModule
{
}
