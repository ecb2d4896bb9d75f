/*
 * Base type for UI panels that other code opens and closes through Show and Hide.
 */
using UnityEngine;

public abstract class PanelView : MonoBehaviour
{

    public abstract void Show();

    public abstract void Hide();
}
