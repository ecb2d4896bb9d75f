/*
 * Door settings per level: the cost list and block time handed to each path blocker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TerranDoorData
{
    public List<int> costs = new List<int>();
    public float duration = 40;
}
