/*
 * Global debuff kinds with None at zero, followed by Range, Speed and Energy.
 */
using System;

public enum ZergGlobalDebuffType
{
	None,
	Range,
	Speed,
	Energy
}
