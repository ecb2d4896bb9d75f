/*
 * Platform kinds; Damage is zero and therefore the default.
 */
using System;

public enum PlatformType
{
	Damage,
	Speed,
	Range
}
