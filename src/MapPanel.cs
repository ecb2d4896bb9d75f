/*
 * Presents the mission map. Init reads the hard-mode flags and per-planet star stats from the
 * player data to set up the mode button, the black-hole colour and each planet presenter. Show and
 * Hide zoom and fade the background and toggle the planets and star particles. Planet clicks are
 * passed on to subscribers through the PlanetClick event.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class MapPanel : MonoBehaviour, IPanelControl
{

    [SerializeField]
    private UIPanel myPanel;

    [SerializeField]
    public List<PlanetPresenter> missions;

    [SerializeField]
    private GameObject starsParticles;

    [SerializeField]
    private UITexture bg;

    [SerializeField]
    private UISprite changeWorldButton;   

    [SerializeField]
    private ParticleSystem blackHole;

    [SerializeField]
    private UILabel modeLabel;

    public event Action<PlanetPresenter> PlanetClick;


    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
    }

    /// <summary>
    /// One row per mission, holding the two values that GetStatsForPlanets fills in and each
    /// planet's Init receives.
    /// </summary>
    int [,] stars;

    const float timeToAnimation = 1f;

    ParticleSystem.MainModule mainModuleBlackHole;

    public void ChangeWorldClick()
    {
        PlayerDataHolder.Link.ChangeWorld();     

    }

   
    

    public void Init()
    {
        mainModuleBlackHole = blackHole.main;

        // The black hole is visible exactly when the change-world button is.
        changeWorldButton.gameObject.SetActive(PlayerDataHolder.Link.HardModIsEnabled);
        blackHole.gameObject.SetActive(changeWorldButton.gameObject.activeSelf);

        // Shows the normal-mode text while hard mode is active and the hard-mode text otherwise.
        modeLabel.text = PlayerDataHolder.Link.HardModIsActiv ? I2.Loc.ScriptLocalization.Get("Panels/Normal_mode") : I2.Loc.ScriptLocalization.Get("Panels/Hard_mode");
        mainModuleBlackHole.startColor = PlayerDataHolder.Link.HardModIsActiv ? new Color(0.6627451f, 0.868955f, 0.945098f) : Color.red;

        stars = new int[missions.Count, 2];
        PlayerDataHolder.Link.GetStatsForPlanets(ref stars);

        for (int i = 0; i < missions.Count; i++)
        {
            // Planets after the first stay locked, initialised with -1 and 0, until completed
            // missions reach ten times their index. With 25 completed, indices 0 to 2 are open and
            // index 3 is locked because 30 > 25.
            if(i != 0 && i * 10> PlayerDataHolder.Link.GetCountMissionsComplite)
                missions[i].Init(-1, 0);
            else
                missions[i].Init(stars[i, 0] , stars[i, 1]);
        }
    }

    public void Hide(bool withAnimation = true)
    {
        ShowParticles(false);

        foreach (PlanetPresenter mission in missions)
            mission.SetActive(false);

        bg.transform.localScale = Vector3.one;
        // Hide zooms the background from scale 1 to 2 while fading its alpha to 0; Show does the
        // reverse.
        bg.transform.DOScale(new Vector3(2, 2, 2), timeToAnimation);

        DOTween.To(()=> {
            return bg.alpha;
        },
        (x)=> {
            bg.alpha = x;
        }, 0 ,timeToAnimation);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        bg.transform.localScale = new Vector3(2, 2, 2);        
        bg.transform.DOScale(Vector3.one, timeToAnimation);

        DOTween.To(() => {
            return bg.alpha;
        },
        (x) => {
            bg.alpha = x;
        }, 1, timeToAnimation);

        myPanel.depth = widgetDepth;
        ShowParticles(true);
        foreach (PlanetPresenter mission in missions)
            mission.SetActive(true);
    }

    public void ShowParticles(bool show)
    {
        starsParticles.SetActive(show);
    }

    public void OnPlanetClick(PlanetPresenter planet)
    {
        if (PlanetClick != null)
            PlanetClick(planet);
    }
}
