/*
 * Sells dust for crystals through three fixed offers whose prices and amounts come from the
 * parallel SpendCrystals and TakeDust arrays set in the inspector. Clicking an affordable offer
 * asks for confirmation and remembers the offer; on confirmation BuyDust charges crystals, credits
 * dust, shows the gift panel and re-checks which offers are affordable.
 */
using System;
using I2.Loc;
using UnityEngine;

public class DustInShop : MonoBehaviour
{
	[SerializeField]
	private SingleGoodsPresenter[] dusts;

	[SerializeField] private int[] TakeDust;

	[SerializeField] private int[] SpendCrystals;

	[SerializeField]
	private UIGrid myGrid;

	[SerializeField] private ShopPanel shopPanel;

	private SingleGoodsPresenter selectedDust;

	public float cellWidth
	{
		get { return myGrid.cellWidth; }
		set { myGrid.cellWidth = value; }
	}

	void Start()
	{
		dusts[0].Init(SpendCrystals[0], TakeDust[0]);
		dusts[1].Init(SpendCrystals[1], TakeDust[1]);
		dusts[2].Init(SpendCrystals[2], TakeDust[2]);
	}

	public void Show()
	{
		UpdateEnable();
		gameObject.SetActive(true);
		myGrid.Reposition();
	}

	private void UpdateEnable()
	{
		foreach (var dust in dusts)
		{
			dust.UpdateEnable(PlayerDataHolder.Link.CanSpendCrystals(dust.Price));
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Offers that are not active open the crystal prompt instead; the confirm text fills the name,
	/// amount and price placeholders.
	/// </summary>
	public void TackeDust(SingleGoodsPresenter sgp)
	{
		if (sgp.IsActive)
		{
			selectedDust = sgp;
			Messenger<string, Action>.Broadcast("show_confirm_window", ScriptLocalization.Get("Panels/Buy_confirm").Replace("%name_goods%", ScriptLocalization.Get("Dust")).Replace("%value_goods%", sgp.Quantity.ToString()).Replace("%value_currency%", sgp.Price.ToString()), BuyDust);
		}
		else
			shopPanel.AskAboutCrystals();
	}

	/// <summary>
	/// selectedDust is set only in TackeDust, and this method is passed only as that confirm
	/// callback, so it always follows a click.
	/// </summary>
	void BuyDust()
	{
		PlayerDataHolder.Link.SpendCrystals(selectedDust.Price);
		Messenger<object[]>.Broadcast("show_gift_panel", new object[] { new TransactionData { type = TransactionType.DUST, IntValue = selectedDust.Quantity } }, MessengerMode.DONT_REQUIRE_LISTENER);

		PlayerDataHolder.Link.AddDust(selectedDust.Quantity);

		UpdateEnable();
	}
}
