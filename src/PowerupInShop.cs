/*
 * Shows three purchasable battery packs with prices and values taken from IAP keys 0, 1 and 2. If
 * store setup failed, all three show a connection error instead. The small, medium and big click
 * handlers map to indices 0, 1 and 2 and broadcast the product key for purchase.
 */
using I2.Loc;
using UnityEngine;

public class PowerupInShop : MonoBehaviour
{
    [SerializeField] private SingleGoodsPresenter[] powerUps;
    [SerializeField] private UIGrid myGrid;
    [SerializeField] private UILabel descLabel;
    public float cellWidth {  set => myGrid.cellWidth = value; get => myGrid.cellWidth; }

    public void Show()
    {
        if (IAP.Link._OnInitializeFailed)
        {
            powerUps[0].SetErrorConnection();
            powerUps[1].SetErrorConnection();
            powerUps[2].SetErrorConnection();
            // This return comes before SetActive, so in the error case the panel's active state is
            // left as it was.
            return;
        }

        powerUps[0].Init(IAP.Link.GetCostByKey(0), IAP.ModuleTd2Products[0].Value);
        powerUps[1].Init(IAP.Link.GetCostByKey(1), IAP.ModuleTd2Products[1].Value);
        powerUps[2].Init(IAP.Link.GetCostByKey(2), IAP.ModuleTd2Products[2].Value);
        gameObject.SetActive(true);
        // The grid is repositioned after activation so the three cells are laid out with the
        // current cellWidth.
        myGrid.Reposition();
        // The localized text holds a literal backslash-n, which is turned into a real line break
        // here.
        descLabel.text = ScriptLocalization.Get("Panels/Battery_desc_in_shop").Replace("\\n", "\n");
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
        descLabel.text = string.Empty;
    }

    private void Buy(int key)
    {
        // When store setup has failed, a toast is shown and nothing is broadcast for purchase.
        if (IAP.Link._OnInitializeFailed)
        {
            Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Connection_error"), MessengerMode.DONT_REQUIRE_LISTENER);
            return;
        }
        Messenger<string>.Broadcast("click_buy_product", IAP.ModuleTd2Products[key].Key, MessengerMode.DONT_REQUIRE_LISTENER);
    }
    
    public void PowerupSmallClick()
    {
        Buy(0);
    }
    
    public void PowerupMediumClick()
    {
        Buy(1);
    }
    
    public void PowerupBigClick()
    {
       Buy(2);
    }
}
