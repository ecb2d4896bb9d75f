using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain button: a click runs every delegate in onClick, in order.
/// </summary>
public class SimpleButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
