/*
 * Opens the detail view for a planet. SetPlanet must run before Show: it fills the pooled mission
 * views, copies the planet texture and records where the clicked planet sat. Show zooms the planet
 * from that spot to the centre and fades in the background. After that it staggers in the
 * missions, slides the back button in by 400 units and shows the description. Hide plays these
 * steps in reverse, or snaps to the hidden state when called without animation. Clicks on missions
 * open MissionDescription through events subscribed in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlanetPanel : MonoBehaviour, IPanelControl
{
    [SerializeField] private UIPanel myPanel;
    [SerializeField] private UITexture myPlanet;
    [SerializeField] private ParticleSystem toPlanetMovedStars;
    [SerializeField] private ParticleSystem fromPlanetMovedStars;
    [SerializeField] private UITexture myBg;
    [SerializeField] private GameObject backButton;
    [SerializeField] private PlanetDescription desc;
    [SerializeField] private MissionDescription missionDesc;
    [SerializeField] private List<MissionView> missionViewPool = new List<MissionView>();
    /// <summary>
    /// This is how many pooled mission views ShowMissionsCorotine walks. SetPlanet overwrites it.
    /// </summary>
    private int counter = 10;
    private int missionsCount;
    /// <summary>
    /// Unity exposes shape modules as struct handles. Setting a radius through a stored handle
    /// changes its particle system.
    /// </summary>
    private ParticleSystem.ShapeModule psToPlanetShape;
    private ParticleSystem.ShapeModule psFromPlanetShape;
    private int planetIndex;
    private Vector3 startPosition;

    public const float timeToMovePlanetAnimation = 1;
    private const float timeToButtonActivate = 0.3f;

    public event Action CloseEvent;

    void Awake()
    {
        psToPlanetShape = toPlanetMovedStars.shape;
        psFromPlanetShape = fromPlanetMovedStars.shape;

        foreach (var mission in missionViewPool)
            mission.OnMissionClick += ShowMissionDesc;
    }

    private void OnDestroy()
    {
        foreach (var mission in missionViewPool)
            mission.OnMissionClick -= ShowMissionDesc;
    }

    private void ShowMissionDesc(MissionView miv)
    {
        missionDesc.Show(miv);
    }

    public void HideMissionDesc()
    {
        missionDesc.gameObject.SetActive(false);
    }

    public int Depth => myPanel.depth;

    public void SetPlanet(PlanetPresenter planet)
    {
        foreach (var mission in missionViewPool)
            mission.gameObject.SetActive(false);
        
        planetIndex = planet.stats.PlanetIndex;
        List<int> statsForOnePlanet = PlayerDataHolder.Link.GetStatsForOnePlanet(planetIndex);
        // With 4 saved stat entries and 10 mission definitions, only the first 4 views are filled
        // and shown.
        counter = Mathf.Min(statsForOnePlanet.Count, planet.stats.MissionsStats.Length);
        for (int i = 0; i < counter; i++)
            missionViewPool[i]
                .Init(planet.stats.MissionsStats[i], planet.stats.Positions[i], planet.stats.LinePosition[i],
                    i < statsForOnePlanet.Count ? statsForOnePlanet[i] : 0);
        desc.Init(planet.stats.PlanetRace, planet.stats.PlanetIndex);
        myPlanet.mainTexture = planet.myPlanetSprite.mainTexture;
        // The recorded position is where Hide sends the planet back to.
        startPosition = planet.transform.localPosition;
        myPlanet.transform.localPosition = startPosition;
        // Scale zero lets Show grow the planet from nothing.
        myPlanet.transform.localScale = Vector3.zero;

        psToPlanetShape.radius = 0;
        psFromPlanetShape.radius = 2;
    }

    public void Hide(bool withAnimation = true)
    {
        foreach (var mission in missionViewPool)
            mission.gameObject.SetActive(false);

        // When hiding there is no wait between items, so every view is hidden in one frame.
        StartCoroutine(ShowMissionsCorotine(false));

        if (withAnimation)
        {
            desc.Show(false, timeToButtonActivate);
            // The back button slides 400 units left. After that the planet shrinks back to its
            // start position and the background fades out, and the panel deactivates when the fade
            // ends.
            DOTween
                .To(() => backButton.transform.localPosition, x => backButton.transform.localPosition = x,
                    new Vector3(backButton.transform.localPosition.x - 400, backButton.transform.localPosition.y,
                        backButton.transform.localPosition.z), timeToButtonActivate).OnComplete(() =>
                {
                    backButton.SetActive(false);
                    DOTween.To(() => myPlanet.transform.localPosition, x => myPlanet.transform.localPosition = x,
                        startPosition, timeToMovePlanetAnimation);
                    DOTween.To(() => myPlanet.transform.localScale, x => myPlanet.transform.localScale = x, Vector3.zero,
                        timeToMovePlanetAnimation);
                    DOTween.To(() => myBg.alpha, x => myBg.alpha = x, 0, timeToMovePlanetAnimation)
                        .OnComplete(() => gameObject.SetActive(false));
                });
        }
        else
        {
            gameObject.SetActive(false);
            // The instant path still shifts the button by -400, so the +400 in a later Show puts
            // it back in the same place.
            backButton.transform.localPosition = new Vector3(backButton.transform.localPosition.x - 400,
                backButton.transform.localPosition.y, backButton.transform.localPosition.z);
            backButton.SetActive(false);
            HideMissionDesc();
            desc.Show(false, 0);
            myBg.alpha = 0;
        }
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        // The depth the caller passes decides the panel's stacking order; Depth reports it.
        myPanel.depth = widgetDepth;
        gameObject.SetActive(true);
        DOTween.To(() => myPlanet.transform.localPosition, x => myPlanet.transform.localPosition = x, Vector3.zero,
            timeToMovePlanetAnimation);
        DOTween.To(() => myPlanet.transform.localScale, x => myPlanet.transform.localScale = x, Vector3.one,
            timeToMovePlanetAnimation);
        // The missions, back button and description wait until the background has fully faded in.
        DOTween
            .To(() => myBg.alpha, x => myBg.alpha = x, 1, timeToMovePlanetAnimation).OnComplete(() =>
            {
                StartCoroutine(ShowMissionsCorotine(true));
                backButton.SetActive(true);
                desc.Show(true, timeToButtonActivate);
                DOTween
                    .To(() => backButton.transform.localPosition, x => backButton.transform.localPosition = x,
                        new Vector3(backButton.transform.localPosition.x + 400, backButton.transform.localPosition.y,
                            backButton.transform.localPosition.z), timeToButtonActivate);
            });
    }

    /// <summary>
    /// When showing, each mission view appears 0.2 s after the one before, so 4 views take about
    /// 0.8 s.
    /// </summary>
    private IEnumerator ShowMissionsCorotine(bool show)
    {
        for (int i = 0; i < counter; i++)
        {
            missionViewPool[i].Show(show);
            if (show)
                yield return new WaitForSeconds(0.2f);
        }
    }
    
    public void ExitClick()
    {
        CloseEvent?.Invoke();
    }
}
