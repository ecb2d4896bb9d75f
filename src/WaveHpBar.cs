/*
 * Shows a fill bar that tweens its fillAmount to a fraction over 0.1 s. AddNewWave adds hp to both
 * the current and the maximum, and UnitDieStart subtracts a unit's MaxHP from the current.
 */
using DG.Tweening;
using UnityEngine;

public class WaveHpBar : MonoBehaviour
{
    [SerializeField]
    private UITexture foreground; 

    private Tweener twr;


    private float maxHp;
    private float currentHp;
    private float timeToAnimate = 0.1f;

    void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    private void UnitDieStart(UnitBase unit)
    {
        if (unit == null)
        {
            return;
        }
        currentHp -= unit.MaxHP;
        SetValue(maxHp, currentHp);
    }

    private void AddNewWave(float hp)
    {
        // Example: with 30 left and a new wave of 100, both values become 130 and the bar is full.
        maxHp = currentHp+hp;
        currentHp = currentHp + hp;
        SetValue(maxHp, currentHp);
    }

    void Start()
    {
        foreground.fillAmount = 0;
    }

    public void SetValue(float value)
    {
        // Finishing an unfinished tween first makes the new one start from its end value.
        if (twr != null && !twr.IsComplete())
        {
            twr.Complete();
        }
        if (value < 0) value = 0;
        if (value > 1) value = 1;
        twr = DOTween.To(x => foreground.fillAmount = x, foreground.fillAmount, value, timeToAnimate);
    }

    public void SetValue(float max, float current)
    {
        // A zero max counts as 1, so the fraction is the current value, clamped; for example, max
        // 0 with current 5 fills the bar completely.
        if (max == 0) max = 1;
        SetValue(current / max);
    }
}
