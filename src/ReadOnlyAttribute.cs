using UnityEngine;
 
/// <summary>
/// Marker only; it has effect only when some property drawer is registered for this attribute.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
    // no custom arguments needed, the attribute itself acts as the marker
}
