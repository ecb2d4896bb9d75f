/*
 * Forwards an animation-event string to any EventRelay subscribers.
 */
using System;
using UnityEngine;

public class AnimatorEventRelay : MonoBehaviour
{
    public event Action<string> EventRelay;
    public void Event1(string methodName)
    {
        EventRelay?.Invoke(methodName);
    }
}
