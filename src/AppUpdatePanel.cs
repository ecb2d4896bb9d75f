/*
 * Shows a one-time panel after an app version change. IsNewVersion compares the stored version
 * with the running one. Show lays out up to four reward icons, loads localized text and stores the
 * current version so the panel is not shown again. Hide with animation grants the rewards through
 * AddBonus and broadcasts them to the gift panel.
 */
using System;
using I2.Loc;
using UnityEngine;

public class AppUpdatePanel : MonoBehaviour, IPanelControl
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
	GameObject panelBg;

	[SerializeField]
	private Collider exitCollider;

	[SerializeField]
	UISprite[] rewardSprite;

	[SerializeField]
	UILabel[] rewardQuantityLabel;

	[SerializeField]
	UILabel descLabel;

	public int Crystals;
	public int Dust;
	public int Gold;
	public int ConsumableItems;

	public const string UPDATE_KEY = "UpdateToVersion";
	public const string APPLICATION_VERSION = "application_version";

	int absBorderPosition;

	/// <summary>
	/// Counts shown icons in Show. After the reward checks it holds the last used slot index, not a
	/// count.
	/// </summary>
	int rewardsIndex = 0;

	public int Depth
	{
		get
		{
			return myPanel.depth;
		}
	}

	public void Hide(bool withAnimation = true)
	{
		if (withAnimation)
		{
			AddBonus();
		}
		else
		{
			// A hide without animation saves the right border's x offset, and Show passes it to
			// the opening animation.
			absBorderPosition = (int)rightBorder.transform.localPosition.x;
		}
		this.gameObject.SetActive(false);
	}

	public void Show(int widgetDepth, object[] parametres = null)
	{
		string updateKey = UPDATE_KEY + "_" + Application.version;

		// Every icon is hidden first, so a reward that is now zero does not stay visible from an
		// earlier Show.
		rewardsIndex = 0;
		while (rewardsIndex < rewardSprite.Length)
		{
			rewardSprite[rewardsIndex].gameObject.SetActive(false);
			rewardsIndex++;
		}

		// Starts at -1 so that each positive reward takes the next slot in the order gold, dust,
		// crystals, items. With nothing to show the index stays -1 and no layout case applies.
		rewardsIndex = -1;
		if (Gold > 0)
		{
			rewardsIndex++;
			rewardSprite[rewardsIndex].gameObject.SetActive(true);
			rewardQuantityLabel[rewardsIndex].text = "x" + Gold;
			rewardSprite[rewardsIndex].spriteName = "metamaterials_icon";
		}

		if (Dust > 0)
		{
			rewardsIndex++;
			rewardSprite[rewardsIndex].gameObject.SetActive(true);
			rewardQuantityLabel[rewardsIndex].text = "x" + Dust;
			rewardSprite[rewardsIndex].spriteName = "dust_icon";
		}

		if (Crystals > 0)
		{
			rewardsIndex++;
			rewardSprite[rewardsIndex].gameObject.SetActive(true);
			rewardQuantityLabel[rewardsIndex].text = "x" + Crystals;
			rewardSprite[rewardsIndex].spriteName = "crystal_icon";
		}

		if (ConsumableItems > 0)
		{
			rewardsIndex++;
			rewardSprite[rewardsIndex].gameObject.SetActive(true);
			rewardQuantityLabel[rewardsIndex].text = "x" + ConsumableItems;
			rewardSprite[rewardsIndex].spriteName = "battery_icon";
		}

		// Centers the visible icons on the index of the last slot. Two rewards (index 1) sit at x
		// = -121 and 121, and four sit at ±365 and ±121.
		switch (rewardsIndex)
		{
			case 0:
				rewardSprite[0].transform.localPosition = new Vector3(0, -241, 0);
				break;
			case 1:
				rewardSprite[0].transform.localPosition = new Vector3(-121, -241, 0);
				rewardSprite[1].transform.localPosition = new Vector3(121, -241, 0);
				break;
			case 2:
				rewardSprite[0].transform.localPosition = new Vector3(-244, -241, 0);
				rewardSprite[1].transform.localPosition = new Vector3(0, -241, 0);
				rewardSprite[2].transform.localPosition = new Vector3(244, -241, 0);
				break;
			case 3:
				rewardSprite[0].transform.localPosition = new Vector3(-365, -241, 0);
				rewardSprite[1].transform.localPosition = new Vector3(-121, -241, 0);
				rewardSprite[2].transform.localPosition = new Vector3(121, -241, 0);
				rewardSprite[3].transform.localPosition = new Vector3(365, -241, 0);
				break;
		}

		// The key becomes "Updates/UpdateToVersion_" plus the running version. The localized text
		// holds literal backslash-n pairs, which are turned into real line breaks here.
		descLabel.text = ScriptLocalization.Get("Updates/" + updateKey).Replace(@"\n", "\n");

		//чтобы второй раз не показывать панель				
		PlayerPrefs.SetString(APPLICATION_VERSION, Application.version);
		PlayerPrefs.Save();
		StaticWindowShower.ShowOpenAnimation(this, this.gameObject, leftBoreder, rightBorder, absBorderPosition,
			blackBg, panelBg, container, exitCollider);
	}

	public bool IsNewVersion
	{
		get
		{
			
			// On the first check no version is stored yet. A player who has completed more than
			// one mission gets a marker that never matches a real version, so the panel appears. A
			// newer player gets the current version, so it does not.
			if (!PlayerPrefs.HasKey(APPLICATION_VERSION))
			{
				if (PlayerDataHolder.Link.GetCountMissionsComplite > 1)
				{
					PlayerPrefs.SetString(APPLICATION_VERSION, "old player new version");
				}
				else
				{
					PlayerPrefs.SetString(APPLICATION_VERSION, Application.version);
				}
				

				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(APPLICATION_VERSION, Application.version) != Application.version;
		}
	}

	/// <summary>
	/// Credits each positive reward to the player and adds a matching entry to one ARRAY
	/// transaction, in the same order as the icons in Show.
	/// </summary>
	void AddBonus()
	{
		TransactionData data = new TransactionData();
		data.type = TransactionType.ARRAY;
		if (Gold > 0)
		{
			data.dataList.Add(new TransactionData());
			data.dataList[data.dataList.Count - 1].type = TransactionType.GOLD;
			data.dataList[data.dataList.Count - 1].IntValue = Gold;
			PlayerDataHolder.Link.AddGoLd(Gold);
		}

		if (Dust > 0)
		{
			data.dataList.Add(new TransactionData());
			data.dataList[data.dataList.Count - 1].type = TransactionType.DUST;
			data.dataList[data.dataList.Count - 1].IntValue = Dust;
			PlayerDataHolder.Link.AddDust(Dust);
		}

		if (Crystals > 0)
		{
			data.dataList.Add(new TransactionData());
			data.dataList[data.dataList.Count - 1].type = TransactionType.CRYSTAL;
			data.dataList[data.dataList.Count - 1].IntValue = Crystals;
			PlayerDataHolder.Link.AddCrystals(Crystals);
		}

		if (ConsumableItems > 0)
		{
			data.dataList.Add(new TransactionData());
			data.dataList[data.dataList.Count - 1].type = TransactionType.BUFF;
			data.dataList[data.dataList.Count - 1].IntValue = ConsumableItems;
			PlayerDataHolder.Link.AddConsumableitems(ConsumableItems);
		}

		// The gift panel is broadcast only when at least one reward was added, and the broadcast
		// does not require a listener.
		if (data.dataList != null && data.dataList.Count > 0)
		{
			Messenger<object[]>.Broadcast("show_gift_panel", new object[] {data}, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
