/*
 * Draws a pulse on a LineRenderer every frame, in the editor as well. Points spread over StartX to
 * EndX are mapped to MinX to MaxX and given a sine whose height is A over |k x + b t + c|. The
 * peak therefore sits where that sum nears zero; it moves with time, turns back when it leaves
 * StartX to EndX, and a red gradient key follows it.
 */
using UnityEngine;
using UnityEngine.Profiling;

[ExecuteInEditMode]
public class PulseLine : MonoBehaviour
{
    public LineRenderer line;

    public float MinX;
    public float MaxX;
    public float YScale;
    public float StartX;
    public float EndX;
    public int PointsCount;

    Vector3[] points;

    public float A;
    public float w1, w2;
    public float k, b;
    [Space()]
    public float minVal;
    private float c;

    GradientColorKey[] colorKeys = new GradientColorKey[3];

    private int skipedFrames;

    // Use this for initialization
    void Start()
    {
        // The peak lies at x = -(c + b·t)/k, so at this moment it sits at (MaxX + MinX)/2 divided
        // by k. Reset and OnEnable repeat this.
        c = -((MaxX + MinX) / 2 + b * Time.time);
    }


    public void Reset()
    {
        c = -((MaxX + MinX) / 2 + b * Time.time);
    }

    // Update is called once per frame
    void Update()
    {
        if (line.positionCount != PointsCount)
        {
            line.positionCount = PointsCount;
        }
        if (points == null || points.Length != line.positionCount)
        {
            points = new Vector3[line.positionCount];
        }

        skipedFrames++;
        if (-(c + b * Time.time) / k < StartX || -(c + b * Time.time) / k > EndX)
            if (skipedFrames > 4)
            {
                // Reflects the motion: the new c keeps c + b·t unchanged at this instant while b
                // flips sign, so the peak turns back from where it is. Requiring more than 4
                // skipped frames lets it re-enter the range before another flip.
                c = 2 * b * Time.time + c;
                b = -b;
                skipedFrames = 0;
            }

        colorKeys[0] = new GradientColorKey(new Color(93f / 255, 210f / 255, 250f / 255), 0);
        colorKeys[1] = new GradientColorKey(new Color(227f / 255, 39f / 255, 35f / 255),
            (-(c + b * Time.time) / k - StartX) / (EndX - StartX));
        colorKeys[2] = new GradientColorKey(new Color(93f / 255, 210f / 255, 250f / 255), 1);

        var alphaKeys = new GradientAlphaKey[2];
        alphaKeys[0] = new GradientAlphaKey(1, 0f);
        alphaKeys[1] = new GradientAlphaKey(1, 1f);

        Gradient gradient = new Gradient();
        gradient.SetKeys(colorKeys, alphaKeys);
        line.colorGradient = gradient;

        for (int i = 0; i < PointsCount; i++)
        {
            points[i] = GetPosition(i * (EndX - StartX) / (PointsCount) + StartX, Time.time);
        }

        line.SetPositions(points);
    }

    Vector3 GetPosition(float x, float t)
    {
        Vector3 pos = new Vector3();

        // X
        pos.x = (x - StartX) / (EndX - StartX) * (MaxX - MinX) + MinX;

        //Y
        float am = Mathf.Abs(k * x + b * t + c);

        // Flooring at minVal caps the height at A / minVal and avoids dividing by zero at the
        // peak.
        if (am <= minVal)
            am = minVal;

        am = A / am;

        float fase = w1 * x + w2 * t;
        pos.y = am * Mathf.Sin(fase);
        pos.y *= YScale;

        return pos;
    }

    private void OnEnable()
    {
        c = -((MaxX + MinX) / 2 + b * Time.time);
    }
}
