/*
 * Abstract extra-attack base that adds only an empty constructor.
 */
using UnityEngine;

public abstract class SplitShot : AddAttacksModule
{
    public SplitShot()
    {
        
    }
}
