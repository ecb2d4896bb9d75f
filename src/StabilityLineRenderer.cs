/*
 * Draws an animated wave on a LineRenderer, in edit mode as well. Each Update samples PointsCount
 * x values, maps them onto a horizontal range and sums a tree of sine terms for the height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StabilityLineRenderer : MonoBehaviour
{

    public LineRenderer line;
    public float MinX;
    public float MaxX;

    public float YScale;
    public float StartX;
    public float EndX;

    public int PointsCount;

    private Vector3[] points;

    public FunctionParameters[] functions;

    private void Start()
    {

    }

    private void Update()
    {
        if (line.positionCount != PointsCount)
        {
            line.positionCount = PointsCount;
        }

        if (points == null || points.Length != line.positionCount)
        {
            points = new Vector3[line.positionCount];
        }
        for (int i = 0; i < PointsCount; i++)
        {
            // Samples stop one step short of EndX: StartX 0, EndX 10 and PointsCount 5 give x = 0,
            // 2, 4, 6, 8.
            points[i] = GetPosition(i * (EndX - StartX) / PointsCount + StartX, Time.time);
        }
        line.SetPositions(points);
    }

    Vector3 GetPosition(float x, float t)
    {
        Vector3 result = new Vector3();

        // Linear remap of [StartX, EndX] onto [MinX, MaxX]; the sine terms still use the unmapped
        // x.
        result.x = (x - StartX) / (EndX - StartX) * (MaxX - MinX) + MinX;
        foreach (var function in functions)
        {
            result.y += function.Func(x, t);
        }
        result.y *= YScale;
        return result;
    }

    [System.Serializable]
    public class FunctionParameters
    {
        public float A;
        public float w1;
        public float w2;
        public float offset;

        public FunctionParameters[] functions;

        /// <summary>
        /// A leaf returns A·sin(w1·x + w2·t + offset). With children, the sum of the child values
        /// is multiplied by that sine, so nested entries modulate the parent wave.
        /// </summary>
        public float Func(float x, float t)
        {
            if (functions == null || functions.Length == 0)
            {
                return A * Mathf.Sin(w1 * x + w2 * t + offset);
            }
            else
            {
                float temp = 0;
                foreach (var f in functions)
                {
                    temp += f.Func(x, t);
                }
                temp *= A * Mathf.Sin(w1 * x + w2 * t + offset);
                return temp;
            }
        }
    }
}
