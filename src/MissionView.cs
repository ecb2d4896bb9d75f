/*
 * Positions a mission marker, shows its earned stars, and places a connector line and content
 * panel in one of four corners around it. Init stores the mission and layout and then calls
 * Recalculate to apply the corner. Show fades the widget with a DOTween alpha tween, and clicks
 * are passed on to OnMissionClick subscribers.
 */
using UnityEngine;
using DG.Tweening;

public class MissionView : MonoBehaviour
{
    [SerializeField]
    public MissionLinePosition LinePosition;
    [SerializeField]
    public Mission MyMission;
    [SerializeField]
    private UISprite[] stars;
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private UISprite line;
    [SerializeField]
    private UIWidget myWidget;

    public int starsCount;

    public event System.Action<MissionView> OnMissionClick;

    private float timeToAnimation = 1.5f;
    public void Init(Mission mission, Vector3 pos, MissionLinePosition mp, int starsCount)
    {
        transform.localPosition = pos;
        LinePosition = mp;
        this.starsCount = starsCount;
        // The stars array needs at least three entries. With starsCount 2, stars 0 and 1 get alpha
        // 1 and star 2 gets 0.5; a count of 0 or less dims all three.
        for (var i = 0; i < 3; ++i)
        {
            stars[i].alpha = i < starsCount ? 1f : 0.5f;
        }
        MyMission = mission;
        Recalculate();
    }
    public void Show(bool show)
    {
        // Alpha is reset to 0 before the object is activated, so a shown marker always fades up
        // from transparent over 1.5 seconds; the hide target uses half that time.
        myWidget.alpha = 0;
        gameObject.SetActive(true);
        DOTween.To(() => myWidget.alpha,
            x => myWidget.alpha = x, show ? 1 : 0, show ? timeToAnimation : timeToAnimation / 2);
    }
    public void Recalculate()
    {
        // A negative x scale mirrors the line horizontally for RIGHT corners and a negative y
        // scale mirrors it vertically for BOTTOM ones. The container sits 80 units to that side,
        // at -10 or 49 vertically. Any other value leaves the transforms unchanged.
        switch (LinePosition)
        {
            case MissionLinePosition.BOTTOM_LEFT:
                line.transform.localScale = new Vector3(1, -1, 1);
                line.transform.localPosition = new Vector3(5, 5, 0);
                container.transform.localPosition = new Vector3(-80, -10, 0);
                break;
            case MissionLinePosition.BOTTOM_RIGHT:
                line.transform.localScale = new Vector3(-1, -1, 1);
                line.transform.localPosition = new Vector3(-5, 5, 0);
                container.transform.localPosition = new Vector3(80, -10, 0);
                break;
            case MissionLinePosition.TOP_LEFT:
                line.transform.localScale = Vector3.one;
                line.transform.localPosition = new Vector3(5, -5, 0);
                container.transform.localPosition = new Vector3(-80, 49, 0);
                break;
            case MissionLinePosition.TOP_RIGHT:
                line.transform.localScale = new Vector3(-1, 1, 1);
                line.transform.localPosition = new Vector3(-5, -5, 0);
                container.transform.localPosition = new Vector3(80, 49, 0);
                break;
            default:
                break;
        }
    }
    private void OnClick()
    {
        // With no subscriber the click is ignored instead of throwing.
        if (OnMissionClick == null) { return; }
        OnMissionClick(this);
    }
}
