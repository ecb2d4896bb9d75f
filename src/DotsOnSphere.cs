/*
 * Scales the object uniformly through SetScale. GetGlobalPositions returns the world positions of
 * the listed dots, in list order, as they are at the time of the call.
 */
using System.Collections.Generic;
using UnityEngine;

public class DotsOnSphere : MonoBehaviour
{
    [SerializeField] private List<GameObject> dots;

    public void SetScale(float delta)
    {
        this.transform.localScale = new Vector3(delta, delta, delta);
    }

    public List<Vector3> GetGlobalPositions()
    {
        List<Vector3> dotsL = new List<Vector3>();
        foreach (var dot in dots)
        {
            dotsL.Add(dot.transform.position);
        }
        return dotsL;
    }
}
