/*
 * Lists combo blueprints for one prototype and, when one is chosen, fills the prototype's slots
 * with the modules that make it up. Show needs the prototype index in parametres[0]. Init rebuilds
 * availableCombos and calls CheckModsForCombo for each combo whose module count fits the
 * prototype's unlocked slots. CheckModsForCombo records which concrete modules would be used for
 * each tower type. OnComboClick reads that map to clear and rewrite the slots, then refreshes the
 * info panel's selector and closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectComboPanel : MonoBehaviour, IPanelControl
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

    [SerializeField]
    private UIPanel gridPanel;
    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private ComboSelectorView[] comboViews;

    [SerializeField]
    private PrototypeInfoPanel pip;

    [SerializeField]
    private GameObject comboNotificator;

    private int absBorderPosition;
    private int selectedIndex;

    /// <summary>
    /// Chosen concrete mods for each combo's tower type, kept only for combos that passed
    /// CheckModsForCombo.
    /// </summary>
    private Dictionary<TowerType, List<string>> availableCombos;

    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
    }

    public void Hide(bool withAnimation = true)
    {
        if (!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;
        gridPanel.depth = widgetDepth + 1;
        Init(parametres);
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
    }

    private void Init(object[] parametres) 
    {
        if (parametres != null)
        {
            availableCombos = new Dictionary<TowerType, List<string>>();
            selectedIndex = (int)parametres[0];
            // Counts the slots that are not locked_mod, empty ones included; a combo qualifies
            // only if it needs no more modules than this count.
            int myLevel = 0;
            foreach (string s in PlayerDataHolder.Link.Prototypes[selectedIndex].MyModes)
            {
                if (s != "locked_mod")
                {
                    myLevel++;
                }
            }
            List<BlueprintCombo> combos = ComboBlueprintChecker.GetAllCombos(true);
            // Covers the smaller of the view count and the resolver's combo count; views beyond
            // the GetAllCombos list are hidden.
            for (int i = 0; i < Mathf.Min(comboViews.Length, ComboResolver.Link.Combos.Count); i++)
            {
                if (i >= combos.Count)
                {
                    comboViews[i].gameObject.SetActive(false);
                    continue;
                }
                // The && short-circuits, so CheckModsForCombo runs, and adds to availableCombos,
                // only when the slot count fits.
                comboViews[i].Init(combos[i], (myLevel >= combos[i].Modules.Count) && CheckModsForCombo(combos[i]));
            }
            grid.Reposition();
            // Puts the scroll list back at its start position each time the panel opens.
            gridPanel.transform.localPosition = new Vector3(0, -50, 0);
            gridPanel.clipOffset = Vector2.zero;
            if (comboNotificator.activeSelf) 
            {
                comboNotificator.gameObject.SetActive(false);
                // Stores the current combo count under the key that PrototypeInfoPanel compares
                // against, so its notificator stays off until the count changes.
                PlayerPrefs.SetInt("cobmo_inserter_notificator",combos.Count);
            }
        }
        else
        {
            Debug.LogError("Need parametres when call SelectComboPanel.Show()");
        }
    }

    private bool CheckModsForCombo(BlueprintCombo combo)
    {
        // Add throws on a tower type that was already added, so each combo's tower type must be
        // unique within one Init.
        availableCombos.Add(combo.MyTowerType, new List<string>());
        Dictionary<string, int> modsInPlayerDataHolder = DictionaryClone.ExtensionCopy(PlayerDataHolder.Link.Modules);
        // Mods already on this prototype are added to the pool, because choosing a combo frees
        // them first.
        foreach (string s in PlayerDataHolder.Link.Prototypes[selectedIndex].MyModes)
        {
            if (s == "locked_mod" || s.Length == 0)
            {
                continue;
            }
            if (modsInPlayerDataHolder.ContainsKey(s))
            {
                modsInPlayerDataHolder[s]++;
            }
            else
            {
                modsInPlayerDataHolder.Add(s, 1);
            }
        }
        foreach (string s in combo.Modules)
        {
            List<string> values = new List<string>();
            bool isOk = false;
            // Matching is by substring, so a combo module a matches any key containing a, such as
            // a_2 or a_5.
            foreach (string s2 in modsInPlayerDataHolder.Keys)
            {
                if (s2.Contains(s))
                {
                    values.Add(s2);
                    isOk = true;
                }
            }
            if (isOk)
            {
                values.Sort(delegate(string x, string y) //сортируем. если два модуля разного типа. сначало стабильные. если одного. возьмется больше уровень.
                {
                    if (ModImageFiller.IsModStable(x))
                    {
                        if (ModImageFiller.IsModStable(y))
                        {
                            if (int.Parse(ModImageFiller.ParseModLevel(x)) > int.Parse(ModImageFiller.ParseModLevel(y)))
                            {
                                return -1;
                            }
                            else
                            {
                                return 1;
                            }
                        }
                        return -1;
                    }
                    else
                    {
                        if (ModImageFiller.IsModStable(y))
                        {
                            return 1;
                        }
                        if (int.Parse(ModImageFiller.ParseModLevel(x)) > int.Parse(ModImageFiller.ParseModLevel(y)))
                            {
                                return -1;
                            }
                            else
                            {
                                return 1;
                            }
                    }
                    
                });
                // After sorting, the best candidate comes first: stable a_2 and a_5 with an
                // unstable a_7 sort as a_5, a_2, a_7. One unit of that candidate is then taken
                // from the pool so later combo modules cannot reuse it.
                modsInPlayerDataHolder[values[0]]--;
                if (modsInPlayerDataHolder[values[0]] <= 0)
                {
                    modsInPlayerDataHolder.Remove(values[0]);
                }
                availableCombos[combo.MyTowerType].Add(values[0]);
            }
            else
            {
                // A missing module drops the partial list for this tower type and marks the combo
                // unusable.
                availableCombos.Remove(combo.MyTowerType);
                return false;
            }
        }
        return true;
    }

    public void OnComboClick(ComboSelectorView view)
    {
        // Views that failed the check ignore clicks.
        if (!view.CanInsert)
        {
            return;
        }
        PrototypeData data = PlayerDataHolder.Link.Prototypes[selectedIndex];
        int i = 0;
        // First empties every slot that holds a module, leaving locked and empty slots alone.
        for (; i < data.MyModes.Length; i++)
        {
            if (data.MyModes[i] == "locked_mod" || data.MyModes[i].Length == 0)
            {
                continue;
            }
            PlayerDataHolder.Link.SetModuleToPrototype(selectedIndex, i, string.Empty);
        }
        i = 0;
        // Then writes the chosen mods into slots from 0 upward, in the combo's module order.
        for (; i < availableCombos[view.MyCombo.MyTowerType].Count; i++)
        {
            PlayerDataHolder.Link.SetModuleToPrototype(selectedIndex, i, availableCombos[view.MyCombo.MyTowerType][i]);
        }
        // The info panel's selector is refreshed so its module counts reflect the new slots.
        pip.ModSelectorRefresh();
        Messenger<IPanelControl>.Broadcast("close_panel", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
