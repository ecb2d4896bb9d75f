/*
 * Runs the encyclopedia window with three tabs (modules, towers, enemies), each an
 * EncyclopediaRightMenu paired with a description pane. Show hides all panes, rebuilds the menus
 * from EncyclopediaHolder.Link.items, chooses the entry to open and its tab, then starts the
 * shared open animation. A menu click sends the stripped key to the matching pane, which is shown
 * on its own and initialised. The notice follows the holder's unread flag and is refreshed at
 * Start, on the "encyclopedia_has_unread_item" message and after every description change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnowledgePanel : MonoBehaviour, IPanelControl 
{

    #region Fields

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
    private UIWidget modulesButton;

    [SerializeField]
    private UIWidget towersButton;

    [SerializeField]
    private UIWidget enemiesButton;

    [SerializeField]
    private UIWidget menuContainer;

    [SerializeField]
    private UIPanel menuPanel;

    [SerializeField]
    private EncyclopediaRightMenu modulesMenu;

    [SerializeField]
    private EncyclopediaModDesc modDesc;

    [SerializeField]
    private EncyclopediaRightMenu towersMenu;

    [SerializeField]
    private EncyclopediaTowerDesc towersDesc;

    [SerializeField]
    private EncyclopediaRightMenu enemiesMenu;

    [SerializeField]
    private EncyclopediaEnemiesDesc enemiesDesc;

    [SerializeField]
    private UILabel ErrorLabel;

    [SerializeField]
    private Collider exitCollider;

    [SerializeField]
    private GameObject notice;

    private EncyclopediaMenuItem lastMenuItem;

    private UIWidget lastClickedButton;

    /// <summary>
    /// Right border x, recorded on the first non-animated hide and passed to the open animation; 0
    /// means it is not yet recorded.
    /// </summary>
    private int absBorderPosition;

    #endregion
    #region IPanelControl

    public int Depth 
    {
        get { return myPanel.depth; }
    }

    private void Awake() 
    {
        // The returned string is discarded; only the evaluation of ComboResolver.Link matters on
        // this line.
        ComboResolver.Link.ToString();
        Messenger.AddListener("encyclopedia_has_unread_item", CheckUnread);
        modulesMenu.OnMenuItemClickEvent += ShowModuleInformation;
        towersMenu.OnMenuItemClickEvent += ShowTowerInformation;
        enemiesMenu.OnMenuItemClickEvent += ShowEnemyInformation;
    }

    private void OnDestroy() 
    {
        Messenger.RemoveListener("encyclopedia_has_unread_item", CheckUnread);
        modulesMenu.OnMenuItemClickEvent -= ShowModuleInformation;
        towersMenu.OnMenuItemClickEvent -= ShowTowerInformation;
        enemiesMenu.OnMenuItemClickEvent -= ShowEnemyInformation;
    }

    private void Start()
    {
        CheckUnread();
    }

    private void CheckUnread()
    {

        // With no holder, the notice is hidden.
        if (EncyclopediaHolder.Link != null)
        {
            notice.SetActive(EncyclopediaHolder.Link.HasUnReadItems);
        }
        else 
        {
            notice.SetActive(false);
        }
    }

    /// <summary>
    /// Only one description pane is visible at a time: each Show…Information method enables its own
    /// pane, hides the other two and hides the error label before calling Init.
    /// </summary>
    private void ShowEnemyInformation(string key) 
    {
        ErrorLabel.gameObject.SetActive(false);
        this.enemiesDesc.gameObject.SetActive(true);
        this.modDesc.gameObject.SetActive(false);
        this.towersDesc.gameObject.SetActive(false);
        enemiesDesc.Init(key);
        CheckUnread();
    }

    private void ShowTowerInformation(string key) 
    {
        ErrorLabel.gameObject.SetActive(false);
        this.enemiesDesc.gameObject.SetActive(false);
        this.modDesc.gameObject.SetActive(false);
        this.towersDesc.gameObject.SetActive(true);
        towersDesc.Init(key);
        CheckUnread();
    }

    private void ShowModuleInformation(string key) 
    {
        ErrorLabel.gameObject.SetActive(false);
        this.enemiesDesc.gameObject.SetActive(false);
        this.modDesc.gameObject.SetActive(true);
        this.towersDesc.gameObject.SetActive(false);
        modDesc.Init(key);
        CheckUnread();
    }

    private void OnMenuItemClick(string key, EncyclopediaMenuItem last) 
    {
        lastMenuItem.SetSelected(false);
        lastMenuItem = last;
        lastMenuItem.SetSelected(true);                
    }

    /// <summary>
    /// Requires EncyclopediaHolder.Link to be set, because it is dereferenced here without a check.
    /// </summary>
    private void Init(object[] parametres = null)
    {
        string lastOpenKey = string.Empty;

        foreach(var item in EncyclopediaHolder.Link.items) 
        {
            //добавляем записи если они доступны
            switch (item.type) 
            {
                case EncyclopediaType.Modules: modulesMenu.InitMenuItem(item.stage, item.stringId); break;
                case EncyclopediaType.Towers: towersMenu.InitMenuItem(item.stage, item.stringId); break;
                case EncyclopediaType.Units: enemiesMenu.InitMenuItem(item.stage, item.stringId); break;
            }
        }
        
        modulesMenu.CheckUnreadItems();
        towersMenu.CheckUnreadItems();
        enemiesMenu.CheckUnreadItems();

        // An explicit key in parametres[0] takes priority; otherwise the holder's last opened item
        // is used, then the key saved in PlayerPrefs, then "Encyclopedia/About_modules".
        if (parametres == null)
        {
            lastOpenKey = EncyclopediaHolder.Link.GetLastOpenItem() == null ? PlayerPrefs.GetString("ENCYCLOPEDIA_LAST_WATCH_ITEM", "Encyclopedia/About_modules") : EncyclopediaHolder.Link.GetLastOpenItem().stringId;
        }
        else 
        {
            lastOpenKey = (string)parametres[0];
        }

        // Menus are tried in tab order, and the first one that knows the key selects its tab. If
        // none knows it, the modules tab opens and the error label shows the missing key.
        if (modulesMenu.SetActiveNode(lastOpenKey))
        {
            OnTopButtonClick(modulesButton);
        }
        else if (towersMenu.SetActiveNode(lastOpenKey))
        {
            OnTopButtonClick(towersButton);
        }
        else if (enemiesMenu.SetActiveNode(lastOpenKey))
        {
            OnTopButtonClick(enemiesButton);
        }
        else
        {
            OnTopButtonClick(modulesButton);

            ErrorLabel.gameObject.SetActive(true);
            ErrorLabel.text = "Не найден ключ [ff0000]" + lastOpenKey + "[-]";
        }

        // Resizing runs last so the group positions reflect the items added above.
        modulesMenu.Resize();
        towersMenu.Resize();
        enemiesMenu.Resize();
    }

    private void FillMenu(UIWidget sender)
    {
        // Resets the shared scroll panel to its top with a clip area matching the menu container,
        // then enables only the menu for the chosen tab.
        menuPanel.transform.localPosition = Vector3.zero;

        menuPanel.clipRange = new Vector4(0, 0, menuContainer.width, menuContainer.height);
        menuPanel.clipOffset = new Vector2(0, 0);

        modulesMenu.gameObject.SetActive(sender == modulesButton);
        towersMenu.gameObject.SetActive(sender == towersButton);
        enemiesMenu.gameObject.SetActive(sender == enemiesButton);
    }

    public void Hide(bool withAnimation = true) 
    {
        StartCoroutine(lateHide(withAnimation));
    }

    private IEnumerator lateHide(bool withAnimation) 
    {
        // A non-animated hide waits for four end-of-frame points instead of one before acting.
        if (!withAnimation)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        // Runs on the first non-animated hide while no border position is stored: it records the
        // right border x and collapses every menu group.
        if (absBorderPosition == 0 && !withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
            modulesMenu.HideAll();
            towersMenu.HideAll();	
            enemiesMenu.HideAll();
        }    
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
    }

    public void Show(int widgetDepth, object[] parametres = null) 
    {
        modDesc.gameObject.SetActive(false);
        this.towersDesc.gameObject.SetActive(false);
        this.enemiesDesc.gameObject.SetActive(false);

        Init(parametres);

        myPanel.depth = widgetDepth;
        // The menu panel draws one depth above the window.
        menuPanel.depth = widgetDepth + 1;

        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
    }     

    public void OnTopButtonClick(UIWidget sender) 
    {
        // Clicking the active tab does nothing. The previous tab drops to half alpha and the new
        // one goes to full alpha; any sender that is neither the modules button nor the towers
        // button is treated as the enemies button.
        if (sender != lastClickedButton)
        {
            if (lastClickedButton != null) 
            {
                lastClickedButton.alpha = 0.5f;
            }

            lastClickedButton = sender == modulesButton ? modulesButton : sender == towersButton ? towersButton : enemiesButton;

            lastClickedButton.alpha = 1f;
            FillMenu(sender);
        }
    }
    #endregion
}
