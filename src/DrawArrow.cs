using UnityEngine;

/// <summary>
/// Draws arrows with gizmos in the editor's scene view.
/// </summary>
public static class DrawArrow
{
    /// <summary>
    /// A line from pos along direction with two head strokes at its tip, each arrowHeadAngle
    /// degrees off the line and arrowHeadLength long.
    /// </summary>
    public static void ForGizmo(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f)
    {
        Gizmos.color = color;
        Gizmos.DrawRay(pos, direction);
        Quaternion look = Quaternion.LookRotation(direction);
        Gizmos.DrawRay(pos + direction, look * (Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * Vector3.forward) * arrowHeadLength);
        Gizmos.DrawRay(pos + direction, look * (Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * Vector3.forward) * arrowHeadLength);
    }
}
