/*
 * Holds one attack's visual data: element, targets, duration, lightning flag, tower name,
 * completion callback, and the laser lines and end objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class AttackEffectsData
{
    public ElementType element;
    public Action OnComplete;
    public ITarget originalTarget;
    public ITarget[] targets;
    public float time;
    public bool isLightning;
    public string towerName = string.Empty;
    public List<LineRenderer> laserLineList = new List<LineRenderer>();
    public List<GameObject> LaserEnd = new List<GameObject>();
}
