/*
 * Draws a health bar by setting a sprite's width to MaxWidth times a 0 to 1 value, with negative
 * values giving width 0. Reading Value divides the width back out, so width 55 of 110 gives 0.5.
 */
using UnityEngine;

public class HPBarController : MonoBehaviour
{
    public bool RotateToCamera;
    [SerializeField]
    private SpriteRenderer foreground;
    public Vector3 PosOffset;

    [SerializeField]
    private int MaxWidth = 110;
    [SerializeField]
    private int Height = 10;

    public virtual float Value
    {
        get
        {
            return foreground.size.x / MaxWidth;
        }
        set
        {
            foreground.size = new Vector2(Mathf.Max(MaxWidth * value, 0), Height);
        }
    }
}
