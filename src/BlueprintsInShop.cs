/*
 * Runs the shop's blueprint list. Show refreshes the cards from the full combo list, and a card
 * click either asks for more crystals or opens a confirm window. Confirming spends the cost,
 * broadcasts unlock and encyclopedia messages for the combo's modules and tower, shows a gift
 * panel and refreshes the cards.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class BlueprintsInShop : MonoBehaviour
{
#pragma warning disable 0649

    [SerializeField]
    private UIGrid myGrid;
    [SerializeField]
    private BlueprintView[] views;
    [SerializeField]
    private Collider dragCollider;
    [SerializeField]
    private ShopPanel shopPanel;

#pragma warning restore 0649

    private BlueprintCombo selectedTower;

    public float WidgetWidth
    {
        set
        {
            // Columns come from whole multiples of 350 units, and cells are stretched to fill the
            // width: 1100 gives 3 columns of about 366.7.
            myGrid.maxPerLine = (int)value / 350;
            myGrid.cellWidth = value / myGrid.maxPerLine;
        }
    }

    public void Show()
    {
        Init();
        myGrid.Reposition();
        gameObject.SetActive(true);
        dragCollider.enabled = true;
    }

    private void Init()
    {
        List<BlueprintCombo> combos = ComboBlueprintChecker.GetAllCombos(false);
        // Only as many views as both lists allow are filled; surplus views keep what they showed
        // before.
        for (int i = 0; i < Mathf.Min(combos.Count, views.Length); i++)
        {
            views[i].Init(combos[i]);
        }
    }

    public void Hide()
    {
        dragCollider.enabled = false;
        gameObject.SetActive(false);
    }

    public void OnBluePrintClick(BlueprintView blueprint)
    {
        if (!blueprint.EnoughCrystal)
        {
            shopPanel.AskAboutCrystals();
        }
        else
        {
            // Kept for ConfirmBuying, which runs later as the confirm window's callback.
            selectedTower = blueprint.MyCombo;
            // The literal backslash-n pair in the localized text is turned into a real line break
            // before the placeholders are filled.
            Messenger<string, System.Action>.Broadcast(
                "show_confirm_window",
                ScriptLocalization.Get("Panels/Blueprint_buy_confirm").Replace(@"\n", "\n").Replace("%tower_name%", blueprint.towerLabel.text).Replace("%crystal_cost%", blueprint.MyCombo.Cost.ToString()),
                ConfirmBuying);
        }
    }

    private void ConfirmBuying()
    {
        PlayerDataHolder.Link.SpendCrystals(selectedTower.Cost);

        //эти комбо считаются купленными
        List<ModulePrototype> modules = ComboResolver.Link.Combos.Find(x => x.MyTowerType == selectedTower.MyTowerType).Modules;
        foreach (var module in modules)
        {
            Messenger<string>.Broadcast("encyclopedia_new_module", module.SpriteName);
            Messenger<string, int, int>.Broadcast("unlock_new_module", module.SpriteName, 1, 0);

            // нестабильные мод тоже пометить купленными бесплатно
            Messenger<string, int, int>.Broadcast("unlock_new_module", module.SpriteName + "Unstable", 1, 0);
        }

        Messenger<string>.Broadcast("encyclopedia_new_tower", selectedTower.MyTowerType.ToString());

        Messenger<object[]>.Broadcast("show_gift_panel", new object[] { new TransactionData() { type = TransactionType.COMBO, StringValue = selectedTower.MyTowerType.ToString() } });
        // Re-running Init re-checks each card's affordability against the reduced crystal balance.
        Init();
    }
}
