/*
 * Samples the object's X and Z position every precision seconds into a shared static dictionary
 * keyed by elapsed time since StartTime multiplied by Speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitForTesting : MonoBehaviour
{
    public float precision;
    public float realPrecision;
    public float StartTime;
    public static Dictionary<float, Vector2> MapedPositions;
    public float Speed;
    private float LastUpdate;

    Vector2 position = new Vector2();

    void Awake()
    {
        MapedPositions = new Dictionary<float, Vector2>();
        // Each instance's Awake replaces the shared dictionary. The first sample waits until more
        // than precision × 6 seconds after Awake.
        LastUpdate = Time.time + precision * 5;
    }

    void Update()
    {
        if (Time.time - LastUpdate > precision)
        {
            position.x = transform.position.x;
            position.y = transform.position.z;
            // Dictionary.Add throws if two samples yield the same key.
            MapedPositions.Add((Time.time - StartTime) * Speed, position);
            LastUpdate = Time.time;
        }
    }
}
