using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Button that has to be held. While pressed it reports each frame how far the hold has got, from
/// 0 to 1. Letting go before the end raises CanselAction; holding to the end runs onClick once.
/// </summary>
public class LongClickButton : MonoBehaviour
{
    [SerializeField]
    private float timeToHold = 1.5f;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public event Action<float> PersentageOfReadiness;
    public event Action CanselAction;

    private bool isPressed;
    private float pressTime;

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            isPressed = true;
            pressTime = 0;
        }
        else if (isPressed)
        {
            isPressed = false;
            CanselAction?.Invoke();
        }
    }

    /// <summary>
    /// Unscaled time, so the hold also works while the game is paused.
    /// </summary>
    private void Update()
    {
        if (!isPressed)
            return;
        pressTime += Time.unscaledDeltaTime;
        float persentage = Mathf.Min(pressTime / timeToHold, 1f);
        PersentageOfReadiness?.Invoke(persentage);
        if (persentage >= 1f)
        {
            isPressed = false;
            EventDelegate.Execute(onClick);
        }
    }
}
