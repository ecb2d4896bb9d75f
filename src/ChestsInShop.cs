/*
 * Fills a shop grid with six chest presenters and handles buying from it. The first three slots
 * show the baseChest entries; the last three show the small, normal and big chest of one
 * ChestAtDate, picked by the timer's currentDay from the rotation GenerateRandomChest builds, or
 * an error state when currentDay is not positive. Clicking a chest opens chestInfoPanel with
 * either BuyChest or the shop's crystal prompt as its action. BuyChest and OpenTestChest credit
 * dust and modules to the player, gather them into one ARRAY TransactionData for the gift panel,
 * then call Show to refresh prices and affordability.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class ChestsInShop : MonoBehaviour
{
	[SerializeField] private ChestShopPresenter[] chests;
	[SerializeField] private ShopPanel shopPanel;

	[SerializeField]
	private List<Chest> chestsSmall = new List<Chest>();

	[SerializeField]
	private List<Chest> chestsNormal = new List<Chest>();

	[SerializeField]
	private List<Chest> chestsBig = new List<Chest>();

	[SerializeField] private UIGrid grid;

	[SerializeField] private TimeChestPresenter timer;
	[SerializeField] private ChestInfoPanel chestInfoPanel;

	[SerializeField] private Chest[] baseChest;
	[SerializeField] private List<ChestAtDate> datesChest;

	[SerializeField] private Chest testChest;

	/// <summary>
	/// Presenter picked by the last ClickOnChest; BuyChest reads its chest and cost, so a click has
	/// to happen before a buy.
	/// </summary>
	private ChestShopPresenter currentChest;

	/// <summary>
	/// Grants testChest's contents without spending crystals, building the same gift payload as
	/// BuyChest but without the encyclopedia broadcast; does nothing when testChest is unset.
	/// </summary>
	public void OpenTestChest()
	{
		if (testChest != null)
		{
			var data = new TransactionData();
			data.type = TransactionType.ARRAY;

			if (testChest.Dust > 0)
			{
				data.dataList.Add(new TransactionData());
				data.dataList[data.dataList.Count - 1].type = TransactionType.DUST;
				data.dataList[data.dataList.Count - 1].IntValue = testChest.Dust;
				PlayerDataHolder.Link.AddDust(testChest.Dust);
			}

			var moduleDictionary = testChest.GetModulesByChest;
			if (moduleDictionary.Count > 0)
			{
				foreach (var moduleKey in moduleDictionary)
				{
					data.dataList.Add(new TransactionData());
					data.dataList[data.dataList.Count - 1].type = TransactionType.MODULE;
					data.dataList[data.dataList.Count - 1].StringValue = moduleKey.Key;
					data.dataList[data.dataList.Count - 1].IntValue = moduleKey.Value;
					PlayerDataHolder.Link.AddModule(moduleKey.Key, moduleKey.Value, false);
				}
			}

			// A COMBO entry is added only for chests with modules whose tower combo is not yet
			// opened; Enum.Parse throws if Chest_sprite_name is not a TowerType name.
			if (testChest.modules.Count != 0 && !EncyclopediaHolder.Link.IsTowerComboOpened((TowerType)Enum.Parse(typeof(TowerType), testChest.Chest_sprite_name)))
				data.dataList.Add(new TransactionData { type = TransactionType.COMBO, StringValue = testChest.Chest_sprite_name });

			Messenger<object[]>.Broadcast("show_gift_panel", new object[] { data }, MessengerMode.DONT_REQUIRE_LISTENER);
			Show();
		}
	}

	/// <summary>
	/// Rebuilds the rotation as one ChestAtDate per big chest in shuffled order, each paired with
	/// the next normal and small chest from shuffled lists that are reshuffled when used up. For
	/// example, with 3 big, 2 normal and 1 small chest, the entries get the two shuffled normals,
	/// then the first of a fresh shuffle, and the single small chest every time.
	/// </summary>
	public void GenerateRandomChest()
	{
		datesChest.Clear();
		var tempBig = Chest.GetShuffleList(chestsBig);
		var tempNorm = Chest.GetShuffleList(chestsNormal);
		var tempSmall = Chest.GetShuffleList(chestsSmall);

		foreach (var big in tempBig)
		{
			datesChest.Add(new ChestAtDate());
			// Refilling before indexing keeps tempNorm[0] and tempSmall[0] valid as long as
			// chestsNormal and chestsSmall are not empty.
			if (tempNorm.Count <= 0)
			{
				tempNorm = Chest.GetShuffleList(chestsNormal);
			}
			if (tempSmall.Count <= 0)
			{
				tempSmall = Chest.GetShuffleList(chestsSmall);
			}
			datesChest[datesChest.Count - 1].chestBig = big;
			datesChest[datesChest.Count - 1].chestNormal = tempNorm[0];
			tempNorm.RemoveAt(0);
			datesChest[datesChest.Count - 1].chestSmall = tempSmall[0];
			tempSmall.RemoveAt(0);
		}
	}

	/// <summary>
	/// Reinitialises all six presenters with their crystal cost and whether the player can afford
	/// it now, then repositions the grid; expects at least six presenters and three base chests.
	/// </summary>
	public void Show()
	{
		grid.gameObject.SetActive(true);
		chests[0].Init(baseChest[0], baseChest[0].CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(baseChest[0].CrystalCost));
		chests[1].Init(baseChest[1], baseChest[1].CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(baseChest[1].CrystalCost));
		chests[2].Init(baseChest[2], baseChest[2].CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(baseChest[2].CrystalCost));

		// A currentDay of zero or less means no day is known, so the daily slots show their
		// connection-error state.
		if (timer.currentDay > 0)
		{
			// The day wraps around the rotation, e.g. day 8 with 5 entries picks index 3;
			// datesChest must not be empty here.
			var i = timer.currentDay % datesChest.Count;
			if (i > datesChest.Count)
			{
				i = datesChest.Count - 1;
			}
			if (i < 0)
			{
				i = 0;
			}
			chests[3].Init(datesChest[i].chestSmall, datesChest[i].chestSmall.CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(datesChest[i].chestSmall.CrystalCost));
			chests[4].Init(datesChest[i].chestNormal, datesChest[i].chestNormal.CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(datesChest[i].chestNormal.CrystalCost));
			chests[5].Init(datesChest[i].chestBig, datesChest[i].chestBig.CrystalCost, PlayerDataHolder.Link.CanSpendCrystals(datesChest[i].chestBig.CrystalCost));
		}
		else
		{
			chests[3].InitErrorConnection(0);
			chests[4].InitErrorConnection(1);
			chests[5].InitErrorConnection(2);
		}

		this.grid.Reposition();
	}

	public float cellWidth
	{
		set { grid.cellWidth = value; }
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ClickOnChest(ChestShopPresenter chestPresenter)
	{
		// A presenter without saveChest only produces the connection-error toast.
		if (chestPresenter.saveChest == null)
		{
			Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Connection_error"));
			return;
		}

		currentChest = chestPresenter;
		// Affordable chests get BuyChest as the panel's action; others get the shop's crystal
		// prompt.
		if (chestPresenter.CanBuy)
			chestInfoPanel.Init(currentChest.saveChest, BuyChest);
		else
		{
			chestInfoPanel.Init(currentChest.saveChest, shopPanel.AskAboutCrystals);
		}

		chestInfoPanel.Show(0);
	}

	void BuyChest()
	{
		//очищаем ресы
		PlayerDataHolder.Link.SpendCrystals(currentChest.saveUpgradeCost);

		var data = new TransactionData();

		data.type = TransactionType.ARRAY;
		if (currentChest.saveChest.Dust > 0)
		{
			data.dataList.Add(new TransactionData());
			data.dataList[data.dataList.Count - 1].type = TransactionType.DUST;
			data.dataList[data.dataList.Count - 1].IntValue = currentChest.saveChest.Dust;
			PlayerDataHolder.Link.AddDust(currentChest.saveChest.Dust);
		}

		var moduleDictionary = currentChest.saveChest.GetModulesByChest;
		if (moduleDictionary.Count > 0)
		{
			foreach (var moduleKey in moduleDictionary)
			{
				data.dataList.Add(new TransactionData());
				data.dataList[data.dataList.Count - 1].type = TransactionType.MODULE;
				data.dataList[data.dataList.Count - 1].StringValue = moduleKey.Key;
				data.dataList[data.dataList.Count - 1].IntValue = moduleKey.Value;
				PlayerDataHolder.Link.AddModule(moduleKey.Key, moduleKey.Value, false);
			}
		}

		if (currentChest.saveChest.modules.Count != 0 && !EncyclopediaHolder.Link.IsTowerComboOpened((TowerType)Enum.Parse(typeof(TowerType), currentChest.saveChest.Chest_sprite_name)))
			data.dataList.Add(new TransactionData { type = TransactionType.COMBO, StringValue = currentChest.saveChest.Chest_sprite_name });

		// The new-tower message is sent only when the chest's sprite name matches a TowerType
		// name, found by comparing against every enum value rather than parsing.
		foreach (var towerType in ((TowerType[])Enum.GetValues(typeof(TowerType))))
			if (towerType.ToString() == currentChest.saveChest.Chest_sprite_name)
			{
				Messenger<string>.Broadcast("encyclopedia_new_tower", currentChest.saveChest.Chest_sprite_name);
				break;
			}

		Messenger<object[]>.Broadcast("show_gift_panel", new object[] { data }, MessengerMode.DONT_REQUIRE_LISTENER);

		// Refreshes the grid so affordability reflects the crystals just spent.
		Show();
	}
}

/// <summary>
/// One rotation slot: the small, normal and big chest shown together for a given day index.
/// </summary>
[Serializable]
public class ChestAtDate
{
	public Chest chestSmall;
	public Chest chestNormal;
	public Chest chestBig;
}
