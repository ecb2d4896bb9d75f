/*
 * Lists the player's prototypes as previews, one per prototype index, and opens the info panel for
 * an unlocked prototype when its preview is clicked. Init fills the previews from saved data each
 * time the panel is shown, and the "prototype_is_modifed" message refreshes a single preview.
 * Preview clicks arrive through each preview's OnPrototypeClick event, which is subscribed in
 * Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrototypePanel : MonoBehaviour, IPanelControl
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
    private PrototypePreview[] prototypePreviews;

    [SerializeField]
    private PrototypeInfoPanel prototypeInfoPanel;

    [SerializeField]
    private Collider exitCollider;

    /// <summary>
    /// Right border x, saved on an instant hide and reused as the open animation's target.
    /// </summary>
    private int absBorderPosition;

    public int Depth
    {
        get 
        {
             return myPanel.depth;
        }
    }

    private void Awake()
    {
        Messenger<int>.AddListener("prototype_is_modifed", PrototypeIsModified);
    }

    private void PrototypeIsModified(int index)
    {
        // Checks both the preview array bound and the saved key, so an index with no preview or no
        // data is ignored.
        if (prototypePreviews.Length > index && PlayerDataHolder.Link.Prototypes.ContainsKey(index))
        {
            prototypePreviews[index].Init(PlayerDataHolder.Link.Prototypes[index], index);
        }
    }

    private void Start()
    {
        foreach (PrototypePreview pp in prototypePreviews)
        {
            pp.OnPrototypeClick += OnPreviewClick;
        }
    }

    private void OnDestroy()
    {
        Messenger<int>.RemoveListener("prototype_is_modifed", PrototypeIsModified);
        foreach (PrototypePreview pp in prototypePreviews)
        {
            pp.OnPrototypeClick -= OnPreviewClick;
        }
    }

    public void Init()
    {
        Dictionary<int,PrototypeData> save = PlayerDataHolder.Link.Prototypes;
        // Each saved key is used as a preview index; keys with no preview are skipped.
        foreach (int index in save.Keys)
        {
            if (prototypePreviews.Length > index)
            {
                prototypePreviews[index].Init(save[index], index);
            }
        }
    }

    private void OnPreviewClick(int index, TowerStats stat)
    {
        // Locked prototypes open nothing. An unlocked one passes its index and the preview's
        // computed stats to the info panel, which reads them as parametres[0] and parametres[1].
        if (!PlayerDataHolder.Link.Prototypes[index].isLock)
        {
            Messenger<string, float>.Broadcast("Play_sound", "Modern_App_UI_Button_1", 1f, MessengerMode.DONT_REQUIRE_LISTENER);
            Messenger<IPanelControl, object[]>.Broadcast("show_panel", prototypeInfoPanel, new object[] { index, stat }, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    //_______________________________________________________________________________________________________________________
    //______________________________________________________IPanelControl____________________________________________________

    public void Hide(bool withAnimation = true)
    {
        if (!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
        StaticWindowShower.ShowCloseAnimation(this,gameObject,withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;
        // Init runs before the open animation, so the previews already show current data as the
        // panel appears.
        Init();
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
    }

    //_______________________________________________________________________________________________________________________
}
