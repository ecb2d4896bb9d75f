/*
 * Drives an NGUI long button. On start it records the resting X positions of the two border
 * sprites and loops them inward and back with DOTween. Init switches every part between active and
 * gray sprites and colours. The value label holds an integer that GetValue parses back, and
 * IsActiv reads the active state from the body sprite name that Init last set.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class LongButton : MonoBehaviour
{
    [SerializeField]
    private UISprite leftBorder;

    [SerializeField]
    private UISprite rightBorder;

    [SerializeField]
    private UILabel valueLabel;

    [SerializeField]
    private UILabel titleLabel;


    [SerializeField]
    private UISprite body;

    [SerializeField]
    private UISprite outher;

    private float rightStartPosition;
    private float leftStartPosition;

    /// <summary>
    /// Seconds for each half of the border pulse, so one full in-and-out cycle takes twice this.
    /// </summary>
    private float timeToAnimate = 1.5f;

    private void Start()
    {
        // The resting positions must be read before any tween moves the borders, because both
        // halves of the pulse are computed from them.
        rightStartPosition = rightBorder.transform.localPosition.x;
        leftStartPosition = leftBorder.transform.localPosition.x;
        if (body != null)
        {
            body.gradientTop = Color.white;
            body.gradientBottom = new Color(0.34f, 0.34f, 0.34f);
        }
        MoveToInner();
    }

    private void MoveToInner()
    {
        // Each border moves 7 units toward the centre. Only the right border's tween schedules the
        // next step, which keeps the two borders in step. SetUpdate(true) keeps the pulse running
        // while the time scale is zero.
        leftBorder.transform.DOLocalMoveX(leftStartPosition + 7, timeToAnimate).SetUpdate(true);
        rightBorder.transform.DOLocalMoveX(rightStartPosition - 7, timeToAnimate).OnComplete(MoveOutInner).SetUpdate(true);
    }

    private void MoveOutInner()
    {
        leftBorder.transform.DOLocalMoveX(leftStartPosition, timeToAnimate).SetUpdate(true);
        rightBorder.transform.DOLocalMoveX(rightStartPosition, timeToAnimate).OnComplete(MoveToInner).SetUpdate(true);
    }

    public void Init(bool active, string value)
    {
        Init(active);
        valueLabel.text = value;
        valueLabel.color = active ? Color.white : new Color(0.74f, 0.74f, 0.74f);
    }

    public int GetValue()
    {
        // Convert.ToInt32 throws a FormatException when the label holds non-numeric text.
        return Convert.ToInt32(valueLabel.text);
    }


    public bool IsActiv
    {        
        get {
            return body.spriteName == "button_long_inner";            
        }        
    }

    public void Init(bool active)
    {
        if (titleLabel != null)
            titleLabel.color = active ? Color.white : new Color(0.74f, 0.74f, 0.74f);
        if (leftBorder != null)
            leftBorder.spriteName = active ? "button_long_border" : "button_long_border_gray";
        if (rightBorder != null)        
            rightBorder.spriteName = leftBorder.spriteName;        
        if (body != null)
            body.spriteName = active ? "button_long_inner" : "button_long_gray";
        // The gradient set in Start therefore shows only on the gray, inactive body.
        if(body != null)
            body.applyGradient = !active;
        if (outher != null)
            outher.spriteName = active ? "button_long_outer" : "button_long_outer_gray";
    }


}
