/*
 * A test driver that makes the unit visual play one point of normal damage every timePerDamage
 * seconds and logs the time.
 */
using UnityEngine;

public class TackeDamageVisualScript : MonoBehaviour 
{

    [SerializeField]
    UnitVisual visual;
    public float lastTime;
    public float timePerDamage = 2.0F;

    void Start()
    {
        lastTime = Time.time;
    }

    void Update() 
    {

        if (Time.time > (lastTime + timePerDamage)) 
        {
            visual.OnTakeDamage(1, DamageType.NORMAL);
            lastTime = Time.time;
            Debug.LogError("last time "  +lastTime);
        }
    }
}
