/*
 * Null check that also catches Unity objects which are destroyed but still referenced.
 */
using UnityEngine;
public static class Utilities
{
    public static bool IsNull(this System.Object obj) => ReferenceEquals(obj, null) || obj == null || obj.Equals(null);
}
