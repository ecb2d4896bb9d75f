/*
 * Draws three spiral charging beams, each running between TopPoint and one of the first three
 * BottomPoints. SetUpEffects takes three Fire laser line renderers from the effects manager and
 * draws them once. Update then redraws all three every frame so the spirals follow the points as
 * they move. Update does nothing until SetUpEffects has run.
 */
using UnityEngine;

public class LiquidStateLaserTowerVisual : MonoBehaviour
{
    public Transform[] BottomPoints;
    public Transform TopPoint;

    private LineRenderer[] chargingLasers;

    public float Laps;
    public int Steps;
    public float Frequency;
    public float k;
    public AnimationCurve curve;
    
    public void SetUpEffects()
    {
        chargingLasers = new LineRenderer[3];

        for (int i = 0; i < 3; i++)
        {
            chargingLasers[i] = EffectsVisualManager.Link
                .GetEffect(TowerType.Laser, ElementType.Fire).GetComponent<LineRenderer>();
            DrawSpiral(i);
            chargingLasers[i].gameObject.SetActive(true);
        }
    }
    
    private void Update()
    {
        if (chargingLasers != null)
        {
            for (int i = 0; i < 3; i++)
            {
                DrawSpiral(i);
            }
        }
    }
    

    /// <summary>
    /// Samples Steps points with t going from 0 to 1; Steps must be at least 2 or the step divides
    /// by zero. At each t the horizontal radius is the bottom point's horizontal distance scaled by
    /// curve(t), the winding angle grows by Frequency radians over the whole length from an offset
    /// set by the bottom point's direction, and the height runs linearly from the bottom point's
    /// height at t=0 to the top point's at t=1. With Steps 5, t takes the values 0, 0.25, 0.5, 0.75
    /// and 1.
    /// </summary>
    public void DrawSpiral(int spiralNum)
    {
        chargingLasers[spiralNum].positionCount = Steps;
       
        float angle, X, Y, Z;
        var direct = BottomPoints[spiralNum].position - TopPoint.position;
        direct.y = 0;
        var l = direct.magnitude;
        var rtn = Vector3.SignedAngle(direct, Vector3.right, Vector3.up) * Mathf.Deg2Rad;
        var points = new Vector3[Steps];
        for (int i = 0; i < Steps; i++)
        {
            angle = 1f / (Steps - 1) * i;
            X = l * curve.Evaluate(angle) * Mathf.Cos(Frequency * angle + rtn);
            Z = l * curve.Evaluate(angle) * Mathf.Sin(Frequency * angle + rtn);
            Y = (BottomPoints[spiralNum].position.y - TopPoint.position.y) *  (1-angle);
            points[i] = new Vector3(X, Y, Z) + TopPoint.position;
        }
        chargingLasers[spiralNum].SetPositions(points);
    }
}
