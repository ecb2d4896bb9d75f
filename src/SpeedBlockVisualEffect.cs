/*
 * Colors a row of sprites for an acceleration or braking block: blue or red when active, dark blue
 * or dark red when inactive. SetSpeedEffect picks the mode and sets the inactive color at once,
 * and Activate tweens each sprite in turn.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;


public class SpeedBlockVisualEffect : MonoBehaviour
{
    [SerializeField]
    List<SpriteRenderer> spriteList;
    [SerializeField]
    List<GameObject> glowList;

    private bool acceleration = true;

    private Color accelInactive = new Color(0, 0, 0.5f);
    private Color breakingInactive = new Color(0.5f, 0, 0);
    public void SetSpeedEffect(bool acceleration)
    {

        this.acceleration = acceleration;
        foreach (SpriteRenderer sr in spriteList)
        {
            if (sr != null)
                sr.color = acceleration ? accelInactive : breakingInactive;
        }
    }

    public void Activate(bool activate)
    {
        float helper = 0.5f;
        for (int i = 0; i < spriteList.Count; i++)
        {
            int k = i;
            // Each sprite starts half a second after the previous one; for example, k=2 starts at
            // 1s and ends at 2s, then sets its glow. k copies i so each closure keeps its own
            // index, and glowList needs at least as many entries as spriteList.
            DOTween.To(() => spriteList[k].color, x => spriteList[k].color = x, activate ? (acceleration? Color.blue : Color.red) : (acceleration ? accelInactive : breakingInactive), 1f).SetDelay(helper * k).OnComplete(() =>
            {
                glowList[k].SetActive(activate);
            });
        }
    }
}
