using System;

/// <summary>
/// Marks a property to be shown in the inspector; it has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute
{
}
