/*
 * Runs a level's global debuffs through three indicator slots. Init sorts a copy by level and
 * fills the slots from its front, keeping the rest queued. UpdateWaves starts the scene effect for
 * the first slot when its level arrives and forwards the wave to every slot. When any slot's timer
 * ends, scene effects stop and the slots shift up, refilling the last from the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ZergMapEffects : MonoBehaviour {

    [SerializeField]
    private ZergMapEffect effect1;

    [SerializeField]
    private ZergMapEffect effect2;

    [SerializeField]
    private ZergMapEffect effect3;

    [SerializeField]
    private Light directionalLight;

    [SerializeField]
    private GameObject electroStorm;

    [SerializeField]
    private GameObject sandStorm;

    /// <summary>
    /// Debuffs not yet in a slot, in ascending level order; FillEffect consumes them from the
    /// front.
    /// </summary>
    private List<ZergDebuffDate> debuffs;

    const float eclipceHideTime = 1.5f;

    public void Init(List<ZergDebuffDate> debuffs)
    {
                effect1.DebuffComplete += OnDebuffComplete;
                effect2.DebuffComplete += OnDebuffComplete;
                effect3.DebuffComplete += OnDebuffComplete;
        this.debuffs = new List<ZergDebuffDate>(debuffs);
        // List.Sort is not stable, so debuffs sharing a level may come out in any order.
        this.debuffs.Sort((ZergDebuffDate x, ZergDebuffDate y)=> { return x.level.CompareTo(y.level); });
        FillEffect(effect1);
        FillEffect(effect2);
        FillEffect(effect3);
    }

    void Awake()
    {
        Messenger.AddListener("hide_loading_view", HideVisualEffects);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("hide_loading_view", HideVisualEffects);

        effect1.DebuffComplete -= OnDebuffComplete;
        effect2.DebuffComplete -= OnDebuffComplete;
        effect3.DebuffComplete -= OnDebuffComplete;
    }


    void FillEffect(ZergMapEffect zme)
    {
        if(debuffs.Count > 0)
        {
            zme.Init(debuffs[0]);
            debuffs.Remove(debuffs[0]);
        }
        else
        {
            zme.gameObject.SetActive(false);
        }

    }

    public void UpdateWaves(int wave)
    {
        // Only the first slot triggers scene visuals, since sorting puts the earliest debuff
        // there.
        if(effect1.MyData.level == wave)
        {
            switch (effect1.MyData.debuffType)
            {
                case ZergGlobalDebuffType.Energy:
                    electroStorm.SetActive(true);
                    break;
                case ZergGlobalDebuffType.Range:
                    // Range dims the light to intensity 1 with a fixed tint; StopEffects restores
                    // intensity 2 and white.
                    DOTween.To(() => directionalLight.intensity, x => directionalLight.intensity = x, 1, eclipceHideTime).SetEase(Ease.Linear);
                    directionalLight.DOColor(new Color(0f, 0.306f, 1f), eclipceHideTime);
                    break;
                case ZergGlobalDebuffType.Speed:
                    sandStorm.SetActive(true);
                    break;
            }
        }
        effect1.UpdateCurrentWave(wave);
        effect2.UpdateCurrentWave(wave);
        effect3.UpdateCurrentWave(wave);
    }

    void OnDebuffComplete()
    {
        // Scene visuals are reset before shifting, so the next debuff starts from the normal
        // light.
        StopEffects(true);
        // Slots two and three move up through Init, which reactivates the slot and clears its
        // timer; slot two is hidden first, so it stays hidden when slot three is empty.
        if (effect2.gameObject.activeSelf)
        {
            effect1.Init(effect2.MyData);
        }
        effect2.gameObject.SetActive(false);
        if (effect3.gameObject.activeSelf)
        {
            effect2.Init(effect3.MyData);
        }

        FillEffect(effect3);

    }

    void HideVisualEffects()
    {
        StartCoroutine(LaterHide());
    }

    IEnumerator LaterHide()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        StopEffects(false);
    }

    void StopEffects(bool withAnimation = true)
    {
        if (withAnimation)
        {
            // Skips the light tween when intensity is already at the resting value 2.
            if(directionalLight.intensity != 2)
            {
                DOTween.To(() => directionalLight.intensity, x => directionalLight.intensity = x, 2, eclipceHideTime).SetEase(Ease.Linear);
                directionalLight.DOColor(Color.white, eclipceHideTime);
            }
           
        }
        else
        {
            directionalLight.intensity = 2;
            directionalLight.color = Color.white;
        }

        // Storm objects are switched off in both modes.
        electroStorm.SetActive(false);
        sandStorm.SetActive(false);
    }
}
