/*
 * Panel with never, later and rate buttons, each forwarding to a PlayerDataHolder vote call. Show
 * sets its draw depth and Hide chooses animated or instant closing, both delegating the border,
 * background and container animation to StaticWindowShower.
 */
using UnityEngine;

public class VotePanel : MonoBehaviour, IPanelControl
{

    [SerializeField]
    private UIPanel myPanel;



    [SerializeField]
    private Transform leftBoreder;

    [SerializeField]
    private Transform rightBorder;

    [SerializeField]
    private UITexture blackBg;

    [SerializeField]
    private UIWidget container;

    [SerializeField]
    private GameObject panelBg;

    [SerializeField]
    private Collider exitCollider;


    /// <summary>
    /// Border x handed to the open animation; updated only by an instant Hide, from the right
    /// border's current position.
    /// </summary>
    private int absBorderPosition;


    public int Depth
    {
        get { return myPanel.depth; }
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
    }


    public void Hide(bool withAnimation = true)
    {
        if (!withAnimation)
            absBorderPosition = (int)rightBorder.transform.localPosition.x;

        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
    }


    public void TestShow()
    {
        // Asks the panel system to open this panel through the messenger instead of calling Show
        // directly.
        Messenger<IPanelControl, object[]>.Broadcast("show_panel", this, null);
    }

    public void NeverButtonClick()
    {
        PlayerDataHolder.Link.VoteCancel();
    }

    public void LaterButtonClick()
    {
        PlayerDataHolder.Link.VoteReplace();
    }

    public void RateButtonClick()
    {
        PlayerDataHolder.Link.Vote();
    }


    void PreHide()
    {
        // The broadcast is allowed even with no listener registered.
        Messenger<IPanelControl>.Broadcast("close_panel", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

}
