/*
 * Holds an array of particle systems; SetTarget has an empty body.
 */
using UnityEngine;

public class SlowEffectVisual : MonoBehaviour
{
    public ParticleSystem[] mPs;

    public void SetTarget()
    {
    }
}
