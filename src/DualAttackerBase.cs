/*
 * Adds nothing to TowerBase; it exists only as a distinct subclass type.
 */
using UnityEngine;
public class DualAttackerBase : TowerBase
{
}
