/*
 * Shows the tutorial overlay that matches the panel the player has just opened, together with a
 * shared black background, and hides all overlays again. Show resets the root transform and, after
 * an optional delay, turns on the overlay chosen by the target's runtime type; a null target means
 * the map. Hide shrinks the root toward a corner before turning everything off, except on its
 * first call, which turns everything off at once.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using I2.Loc;

public class MainMenuTutorialPanel : MonoBehaviour
{

    [SerializeField]
    private GameObject planetTutorial;

    [SerializeField]
    private GameObject mapTutortial;

    [SerializeField]
    private UITexture blackBg;

    [SerializeField]
    private GameObject selectPrototypeTutorial;

    [SerializeField]
    private GameObject prototypeInfoTutorial;

    [SerializeField]
    private GameObject prototypeUpgradeTutorial;

    [SerializeField]
    private GameObject moduleActionTutorial;

    [SerializeField]
    private GameObject skillTutorial;

    [SerializeField]
    private GameObject shopTutorial;

    [SerializeField]
    private Transform rootObject;
    /// <summary>
    /// Lets the first Hide turn the overlays off instantly without animating; every later call
    /// animates.
    /// </summary>
    private bool firstTime = true;

    private const float timeToHide = 0.3f;

    public void Show(IPanelControl target, float delayBeforeShow = 0f)
    {
        // Undoes the shrink left by an earlier animated Hide, otherwise the overlay would appear
        // at zero scale.
        rootObject.localPosition = Vector3.zero;
        rootObject.localScale = Vector3.one;
        StartCoroutine(ShowCorotine(target, delayBeforeShow));
    }

    private IEnumerator ShowCorotine(IPanelControl target, float delayBeforeShow)
    {
        yield return new WaitForSeconds(delayBeforeShow);
        // These checks are independent rather than else-if. A target of a type not listed here
        // turns nothing on.
        if (target == null)
        {
            mapTutortial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is PlanetPanel)
        {
            planetTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is PrototypePanel)
        {
            selectPrototypeTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is PrototypeInfoPanel)
        {
            prototypeInfoTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is SelectUpgradePanel)
        {
            prototypeUpgradeTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is ModuleActionPanel)
        {
            moduleActionTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is SkillPanel)
        {
            skillTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }

        if (target is ShopPanel)
        {
            shopTutorial.SetActive(true);
            blackBg.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if(!firstTime)
        {
            // Moves toward the point half the background's width to the left and half its height
            // up while scaling to zero over timeToHide seconds. The overlays are turned off only
            // when the scale tween completes.
            rootObject.DOLocalMove(new Vector3(-blackBg.width / 2, blackBg.height / 2, 0), timeToHide);
            rootObject.DOScale(Vector3.zero, timeToHide).OnComplete(() =>
            {
                SimpleHide();
            });
        }
        else
        {
            SimpleHide();
            firstTime = false;
        }
    }

    private void SimpleHide()
    {
        planetTutorial.SetActive(false);
        mapTutortial.SetActive(false);
        selectPrototypeTutorial.SetActive(false);
        prototypeInfoTutorial.SetActive(false);
        prototypeUpgradeTutorial.SetActive(false);
        moduleActionTutorial.SetActive(false);
        skillTutorial.SetActive(false);
        shopTutorial.SetActive(false);
        blackBg.gameObject.SetActive(false);
    }
}
