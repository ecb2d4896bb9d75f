/*
 * Adds nothing to Buff; it exists only as a distinct subclass type.
 */
using UnityEngine;

public class ImmortalBuff : Buff
{
}
