/*
 * Drives the popup of tower cards. InitView pairs prototypes with card views by index and
 * subscribes to each card's click, and a click forwards the tower id to the creator. Activate
 * makes a card clickable only when its cost can be paid now, and DeActivate disables every card.
 * Show and Hide move and toggle the popup and keep IsShow in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerCreatorView : MonoBehaviour
{
    private const string TAG = "TowerCreatorView";

    private ITowerCreator creator;
    public bool IsShow = false;

    [SerializeField] List<TowerProtatypeView> towersViews = new List<TowerProtatypeView>();

    private float timeToAnimate = 0.3f;

    public event System.Action<bool> ShowEvent;

    public void InitView(ITowerCreator creator, List<Prototype> prototypeList)
    {
        this.creator = creator;

        // Runs to the larger count but pairs only indices present in both lists; for example, 5
        // prototypes and 3 cards means cards 0–2 get the first three prototypes and the other two
        // prototypes get no card.
        for (int i = 0; i < Mathf.Max(prototypeList.Count, towersViews.Count); i++)
        {
            if (prototypeList.Count > i && towersViews.Count > i)
            {
                towersViews[i].Init(prototypeList[i]);
            }
        }

        foreach (TowerProtatypeView towerView in towersViews)
        {
            if(towerView != null)
            {
                // Every non-null card is subscribed, including cards that received no prototype
                // above.
                towerView.towerClick += ClickOnTower;
            }
        }
    }

    public void OnDestroy()
    {
        foreach (TowerProtatypeView towerView in towersViews)
        {
            if (towerView != null)
            {
                towerView.towerClick -= ClickOnTower;
            }
        }
    }

    private void ClickOnTower(string towerId)
    {
        // Clicks with an empty id, or before InitView has set a creator, are ignored.
        if (creator != null && towerId != string.Empty)
        {
            creator.OnTowerViewClick(towerId);
        }
    }

    public void Activate()
    {
        foreach (TowerProtatypeView towerView in towersViews)
        {
            if (towerView != null)
            {
                // A card's collider is on only if current energy covers its Cost.
                towerView.ColliderEnabled(EnergyGenerator.Link.CanBuy(towerView.Cost));
            }
        }
    }

    public void DeActivate()
    {
        foreach (TowerProtatypeView towerView in towersViews)
        {
            if (towerView != null)
            {
                towerView.ColliderEnabled(false);
            }
        }
    }


    public void Show(Vector3 positionToShow)
    {
        IsShow = true;
        // The position is set before the object is activated.
        transform.position = positionToShow;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        IsShow = false;
        gameObject.SetActive(false);
    }
}
