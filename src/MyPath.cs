using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A route of units. BasePath runs from the spawn point to the core; ExitPath runs from the core
/// to the exit. Distances are measured along the points, a position counting at the nearest place
/// on the route.
/// </summary>
public class MyPath : MonoBehaviour
{
    public List<Transform> BasePath = new List<Transform>();
    public List<Transform> ExitPath = new List<Transform>();

    /// <summary>
    /// Distance along BasePath from the spawn point to position.
    /// </summary>
    public float GetCoreDistance(Vector3 position)
    {
        return DistanceAlong(BasePath, position);
    }

    /// <summary>
    /// Length of BasePath, from the spawn point to the core.
    /// </summary>
    public float GetCoreDistance()
    {
        return Length(BasePath);
    }

    /// <summary>
    /// What is left to walk from position: to the core, or to the exit when exitMove is set.
    /// </summary>
    public float GetRemainingDistance(Vector3 position, bool exitMove)
    {
        List<Transform> points = exitMove ? ExitPath : BasePath;
        return Length(points) - DistanceAlong(points, position);
    }

    /// <summary>
    /// Distance along the whole route, BasePath then ExitPath, between two positions; each flag
    /// tells whether that position is on ExitPath.
    /// </summary>
    public float GetDistance(Vector3 from, Vector3 to, bool fromOnExitPath, bool toOnExitPath)
    {
        return Mathf.Abs(RouteDistance(to, toOnExitPath) - RouteDistance(from, fromOnExitPath));
    }

    private float RouteDistance(Vector3 position, bool onExitPath)
    {
        return onExitPath ? Length(BasePath) + DistanceAlong(ExitPath, position) : DistanceAlong(BasePath, position);
    }

    private static float Length(List<Transform> points)
    {
        float length = 0;
        for (int i = 1; i < points.Count; i++)
        {
            length += Vector3.Distance(points[i - 1].position, points[i].position);
        }
        return length;
    }

    /// <summary>
    /// Distance from the first point to the place on the route nearest to position, e.g. 15 for a
    /// position beside the middle of the second of two 10 long segments.
    /// </summary>
    private static float DistanceAlong(List<Transform> points, Vector3 position)
    {
        float result = 0;
        float nearest = float.MaxValue;
        float walked = 0;
        for (int i = 1; i < points.Count; i++)
        {
            Vector3 a = points[i - 1].position;
            Vector3 segment = points[i].position - a;
            float segmentLength = segment.magnitude;
            float t = segmentLength > 0 ? Mathf.Clamp01(Vector3.Dot(position - a, segment) / (segmentLength * segmentLength)) : 0;
            float distance = Vector3.Distance(position, a + segment * t);
            if (distance < nearest)
            {
                nearest = distance;
                result = walked + segmentLength * t;
            }
            walked += segmentLength;
        }
        return result;
    }
}
