/*
 * Shows six crystal packs with store prices and forwards purchase clicks as "click_buy_product"
 * messages. Each slot is tied to a fixed product index from 3 to 8 in IAP.ModuleTd2Products; if
 * store initialisation failed, the slots show a connection error and clicks produce a toast
 * instead.
 */
using I2.Loc;
using UnityEngine;

public class CrystalsInShop : MonoBehaviour
{
	[SerializeField]
	private SingleGoodsPresenter[] crystals;

	[SerializeField]
	private UIGrid myGrid;

	public float cellWidth
	{
		get { return myGrid.cellWidth; }
		set { myGrid.cellWidth = value; }
	}

	/// <summary>
	/// Called on each Show, so prices and the error state are refreshed whenever the panel opens;
	/// slot n of crystals uses product index n plus 3.
	/// </summary>
	void Init()
	{
		if (IAP.Link._OnInitializeFailed)
		{
			foreach (var singleGoodsPresenter in crystals)
			{
				singleGoodsPresenter.SetErrorConnection();
			}
			return;
		}
		crystals[0].Init(IAP.Link.GetCostByKey(3), IAP.ModuleTd2Products[3].Value);
		crystals[1].Init(IAP.Link.GetCostByKey(4), IAP.ModuleTd2Products[4].Value);
		crystals[2].Init(IAP.Link.GetCostByKey(5), IAP.ModuleTd2Products[5].Value);
		crystals[3].Init(IAP.Link.GetCostByKey(6), IAP.ModuleTd2Products[6].Value);
		crystals[4].Init(IAP.Link.GetCostByKey(7), IAP.ModuleTd2Products[7].Value);
		crystals[5].Init(IAP.Link.GetCostByKey(8), IAP.ModuleTd2Products[8].Value);
	}

	public void Show()
	{
		Init();
		gameObject.SetActive(true);
		myGrid.Reposition();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// id is an index into IAP.ModuleTd2Products, e.g. Crystal1Click passes 3.
	/// </summary>
	private void Buy(int id)
	{
		if (IAP.Link._OnInitializeFailed)
			Messenger<string>.Broadcast("show_toast", ScriptLocalization.Get("Panels/Connection_error"));
		else
			Messenger<string>.Broadcast("click_buy_product", IAP.ModuleTd2Products[id].Key);
	}

	public void Crystal1Click()
	{
		Buy(3);
	}

	public void Crystal2Click()
	{
		Buy(4);
	}

	public void Crystal3Click()
	{
		Buy(5);
	}

	public void Crystal4Click()
	{
		Buy(6);
	}

	public void Crystal5Click()
	{
		Buy(7);
	}

	public void Crystal6Click()
	{
		Buy(8);
	}
}
