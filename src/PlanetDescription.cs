/*
 * Fills a planet info panel with localized text built from the race and the planet index.
 * Show(true) slides the main widget left by its own width and then fades in the transparent
 * widget. Show(false) slides it back right and then deactivates it. A hide with zero time skips
 * the tween entirely.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class PlanetDescription : MonoBehaviour
{
    [SerializeField] private UIWidget mainWidget;
    [SerializeField] private UIWidget transparentWidget;
    [SerializeField] private UISprite raceSprite;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel descriptionLabel;

    public void Init(Race race, int planetIndex)
    {
        // The sprite name is the race name in lower case plus "_icon".
        raceSprite.spriteName = race.ToString().ToLower() + "_icon";
        // For planet 3 the title key is "Planets/Planet_3_title". The race keys use the race's
        // name as written.
        titleLabel.text = ScriptLocalization.Get("Planet") + ": " +
                          ScriptLocalization.Get("Planets/Planet_" + planetIndex + "_title") + "\n" +
                          ScriptLocalization.Get("Race") + ": " + ScriptLocalization.Get("Planets/" + race);
        descriptionLabel.text = ScriptLocalization.Get("Planets/" + race + "_desc");
    }
    
    public void Show(bool show, float timeToAnimation)
    {
        // Only a hide can be instant. A show with zero time still goes through a zero-length
        // tween.
        if (timeToAnimation == 0 && !show)
            HideWithoutAnimation();
        else
        {
            gameObject.SetActive(true);
            mainWidget.transform.DOLocalMoveX(mainWidget.transform.localPosition.x + (show ? -mainWidget.width : mainWidget.width), timeToAnimation).OnComplete(
                () =>
                {
                    if (show)
                        DOTween.To(() => transparentWidget.alpha, x => transparentWidget.alpha = x, 1,
                            timeToAnimation);
                    else
                        HideWithoutAnimation(false);
                });
        }
    }

    private void HideWithoutAnimation(bool move = true)
    {
        gameObject.SetActive(false);
        transparentWidget.alpha = 0;
        // Moving right by the width undoes the leftward offset from the show, so the next show
        // starts from the same place.
        if (move)
            mainWidget.transform.localPosition = new Vector3(mainWidget.transform.localPosition.x + mainWidget.width, mainWidget.transform.localPosition.y, mainWidget.transform.localPosition.z);
    }
}
