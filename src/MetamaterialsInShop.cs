/*
 * Shop section where crystals are spent for gold. Each of the three offers is set up from the
 * matching entries of SpendCrystals and TakeGold and enabled only if the player can afford it.
 * Buying goes through a confirmation window whose callback spends the crystals, grants the gold
 * and refreshes the offers.
 */
using UnityEngine;

public class MetamaterialsInShop : MonoBehaviour
{

    [SerializeField]
    private SingleGoodsPresenter[] metamaterials;

    [SerializeField]
    private UIGrid myGrid;

    [SerializeField]
    private ShopPanel shopPanel;
    

    [SerializeField]
    private int [] TakeGold;

    [SerializeField]
    private int[] SpendCrystals;

    private SingleGoodsPresenter selectedCrystal;

    void Start()
    {
        // Index i of both arrays describes offer i, so each array needs at least three entries.
        metamaterials[0].Init(SpendCrystals[0], TakeGold[0]);
        metamaterials[1].Init(SpendCrystals[1], TakeGold[1]);
        metamaterials[2].Init(SpendCrystals[2], TakeGold[2]);
    }

    public float  cellWidth
    {
        get { return myGrid.cellWidth; }
        set { myGrid.cellWidth = value; }
    }

    public void Show()
    {
        UpdateEnable();
        gameObject.SetActive(true);
        myGrid.Reposition();
    }

    void UpdateEnable()
    {
        foreach (SingleGoodsPresenter sgp in metamaterials)
        {         
            sgp.UpdateEnable(PlayerDataHolder.Link.CanSpendCrystals(sgp.Price));
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void TackeGold(SingleGoodsPresenter sgp)
    {
        if(sgp.IsActive)
        {
            // Kept here because the confirmation callback takes no arguments and reads the offer
            // from this field.
            selectedCrystal = sgp;
            Messenger<string, System.Action>.Broadcast("show_confirm_window", I2.Loc.ScriptLocalization.Get("Panels/Buy_confirm").Replace("%name_goods%", I2.Loc.ScriptLocalization.Get("Metamaterials")).Replace("%value_goods%", sgp.Quantity.ToString()).Replace("%value_currency%", sgp.Price.ToString()), BuyCrystal);
        }
        else
        {
            shopPanel.AskAboutCrystals();
        }
    }

    void BuyCrystal()
    {
        PlayerDataHolder.Link.SpendCrystals(selectedCrystal.Price);
        // The gift panel is shown before the gold is added. Affordability is then checked again
        // against the new crystal balance.
        Messenger<object[]>.Broadcast("show_gift_panel", new object[] { new TransactionData() { type = TransactionType.GOLD, IntValue = selectedCrystal.Quantity } });
        PlayerDataHolder.Link.AddGoLd(selectedCrystal.Quantity);
        UpdateEnable();
    }
}
