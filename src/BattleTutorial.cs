/*
 * Steps through a three-page battle tutorial. Show resets to the soul page, and each Next click
 * swaps to the tower page, then to the combo page, and after that asks the scene buttons to close
 * the tutorial.
 */
using UnityEngine;

public class BattleTutorial : MonoBehaviour, IPanelControl
{
#pragma warning disable 0649

    [SerializeField]
    private GameObject soulTutorial;
    [SerializeField]
    private GameObject towerTutorial;
    [SerializeField]
    private GameObject comboTutorial;
    [SerializeField]
    private GameSceneButtons gsb;

#pragma warning restore 0649

    private int currentTutorial = 0;

    /// <summary>
    /// The depth is fixed, and Show ignores the depth it is passed.
    /// </summary>
    public int Depth
    {
        get
        {
            return 8;
        }
    }

    public void Hide(bool withAnimation = true)
    {
        gameObject.SetActive(false);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        currentTutorial = 0;
        soulTutorial.SetActive(true);
        towerTutorial.SetActive(false);
        comboTutorial.SetActive(false);
        gameObject.SetActive(true);
    }

    public void NextButtonClick()
    {
        // The counter holds the page shown before the click: 0 moves to tower, 1 moves to combo,
        // and 2 or more closes through gsb.
        switch (currentTutorial)
        {
            case 0:
                soulTutorial.SetActive(false);
                towerTutorial.SetActive(true);
                break;
            case 1:
                towerTutorial.SetActive(false);
                comboTutorial.SetActive(true);
                break;
            default:
                gsb.CloseTutorial();
                break;
        }
        currentTutorial++;
    }
}
