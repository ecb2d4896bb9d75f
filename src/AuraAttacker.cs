/*
 * A ModuleAttacker subclass that adds no behavior of its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class AuraAttacker : ModuleAttacker
{
    public AuraAttacker()
    {
    }
}
