/*
 * Shows a tower's stability with three cell bars, a background and an indicator that switch
 * between stable and unstable looks. It also shows a group of line renderers. UpdateValues sets
 * the bars and records whether lines are wanted. IsTowerManagerShow and needToShowLines together
 * gate the lines object, and Update reshapes the lines each frame from the blue fill.
 */
using DG.Tweening;
using UnityEngine;
using I2.Loc;

public class StabilityShower : MonoBehaviour
{
    [SerializeField]
    private Texture blackBG;
    [SerializeField]
    private Texture blueBG;
    [SerializeField]
    private UITexture bg;
    [SerializeField]
    private UISprite indicator;
    [SerializeField] 
    private UILabel textLabel;
    [SerializeField]
    private UIBasicSprite blueCells; 
    [SerializeField]
    private UIBasicSprite redCells;
    [SerializeField]
    private UIBasicSprite grayCells;


    [SerializeField]
    private GameObject lines;
    [SerializeField]
    private StabilityLineRenderer slr1;
    [SerializeField]
    private StabilityLineRenderer slr2;
    [SerializeField]
    private PulseLine slr3;

    [SerializeField]
    private UIBasicSprite leftRunner;

    [SerializeField]
    private UIBasicSprite rightRunner;

    private bool isStabilizationAnimation;

    private bool needToShowLines;

    private bool _isTowerManagerShow;

    public bool IsTowerManagerShow
    {
        get
        {
            return _isTowerManagerShow;
        }
        set
        {
            _isTowerManagerShow = value;

            // Hiding the manager always hides the lines. Showing it restores them only if the last
            // update was unstable.
            if(value == false)
            {
                lines.SetActive(false);
            }else if(needToShowLines)
            {
                ShowLineRenderers();
            }
        }
    }

    private float lastprogress;
    private Tweener tweener;
    private void ShowStabilizationAnimation()
    {
        isStabilizationAnimation = true;
        textLabel.text = ScriptLocalization.Get("Panels/Tower_is_unstable");

        // Fills the blue bar up to the red fill linearly. Duration is 10 * (1 - lastprogress) *
        // red fill, so progress 0.4 with red 0.8 takes 4.8 s.
        tweener =  DOTween.To(()=> blueCells.fillAmount, x=> blueCells.fillAmount = x, redCells.fillAmount, 10 * (1 - lastprogress) * redCells.fillAmount)
        .SetEase(Ease.Linear).OnComplete(() => 
        {
            isStabilizationAnimation = false;
            textLabel.text = string.Empty;
        });
    }

    public void UpdateValues(bool stable, int unstableModsCount, float progress, float attackDelay, bool Destabilized)
    {
        // Each unstable mod beyond the first greys out a fifth of the bar. For example, 3 mods
        // give gray 0.4 and red 0.6, and progress 0.5 then makes blue 0.3. At 6 mods gray is 1 and
        // red 0.
        grayCells.fillAmount = Mathf.Max(0, unstableModsCount-1) * 0.2f;
        redCells.fillAmount = 1f - grayCells.fillAmount;
        blueCells.fillAmount = progress * redCells.fillAmount;

        // A destabilized tower only changes the text. Background, indicator, lines and
        // lastprogress keep their previous state.
        if (Destabilized == true)
        {
            textLabel.text = ScriptLocalization.Get("Panels/Tower_is_unstable");
            return;
        }
        textLabel.text = string.Empty;

        lastprogress = progress;

        if (stable)
        {  
            needToShowLines = false;
            textLabel.text = ScriptLocalization.Get("Panels/Tower_is_stable");
            bg.mainTexture = blueBG;
            bg.alpha = 1;
            indicator.spriteName = "st_stable";

            if(lines.activeSelf)
            {
                HideLineRenderers();
            }
        }
        else
        {
            needToShowLines = true;
            textLabel.text = string.Empty;
            bg.mainTexture = blackBG;
            bg.alpha = 0.5f;
            indicator.spriteName = "st_unstable";
            if(!lines.activeSelf)
            {
                ShowLineRenderers();
            }
        }
    }

    float fillTmp;
    private void Update()
    {
        if (lines.activeSelf)
        {
            fillTmp = blueCells.fillAmount;
            if (fillTmp == 0.5f)
            {
                fillTmp += 0.001f;
            }
            // Line length grows with the blue fill. Fill 0.3 gives MaxX 161, slr1 end 60 and slr2
            // end 30, and both ends never go below 20.
            slr3.MaxX = slr2.MaxX = slr1.MaxX = 11 + 500 * fillTmp;

            slr1.EndX = Mathf.Max(20, 200 * fillTmp);
            slr2.EndX = Mathf.Max(20, 100 * fillTmp);

            rightRunner.transform.localPosition = new Vector3(slr1.MaxX, rightRunner.transform.localPosition.y, rightRunner.transform.localPosition.z);                      

            // Lines thin as blue catches up with red: red 0.6 and blue 0.3 give width 0.0016.
            // Colour moves from red toward white as blue/red approaches 1.
            slr1.line.endWidth = slr1.line.startWidth = slr2.line.endWidth = slr2.line.startWidth = 0.001f + ((redCells.fillAmount) - fillTmp) * 0.002f;
            slr1.line.endColor = slr1.line.startColor = slr2.line.endColor = slr2.line.startColor = rightRunner.color = leftRunner.color 
                = new Color(1.0f, fillTmp/ redCells.fillAmount , fillTmp/ redCells.fillAmount); 
        }
    }

    public void ShowLineRenderers()
    {
        // While the manager is hidden nothing happens here; the setter shows the lines later if
        // they are still needed.
        if(IsTowerManagerShow)
        {
            lines.SetActive(true);
        }
    }

    public void HideLineRenderers()
    {
        lines.SetActive(false);
    }
}
