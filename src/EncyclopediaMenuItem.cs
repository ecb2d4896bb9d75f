/*
 * One selectable encyclopedia entry identified by its Localize term. A click on an item that is
 * not selected stores its key in PlayerPrefs as the last watched item, reports it as read if its
 * notice is on, plays a tap sound and raises OnMenuItemClickEvent with whether it was new.
 */
using System;
using I2.Loc;
using UnityEngine;

public class EncyclopediaMenuItem : MonoBehaviour
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private GameObject childIcon;

	[SerializeField]
	private UIWidget myWidget;

	[SerializeField]
	GameObject activeSprite;

	[SerializeField]
	Localize myLoc;

	[SerializeField]
	private GameObject notice;

	public event Action<EncyclopediaMenuItem, bool> OnMenuItemClickEvent;

	public bool CanBeActive;

	void Awake()
	{
		notice.SetActive(false);
	}

	public string Key { get { return myLoc.mTerm; } }
	public bool NewItemNotice { get { return notice.activeSelf; } }

	public void SetSelected(bool select)
	{
		activeSprite.SetActive(select);
	}

	public void SetNewNotice(bool isNew)
	{
		notice.SetActive(isNew);
	}

	public void OnClick()
	{
		// Clicks on the already selected item are ignored; selection itself is set from outside
		// through SetSelected.
		if (!activeSprite.activeSelf)
		{
			PlayerPrefs.SetString("ENCYCLOPEDIA_LAST_WATCH_ITEM", Key);
			if (notice.activeSelf)
			{
				Messenger<string>.Broadcast("encyclopedia_read_tem", Key);
			}
			Messenger<string, float>.Broadcast("Play_sound", "Phaser_Game_UI_Tap", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
			if (OnMenuItemClickEvent != null)
				OnMenuItemClickEvent(this, notice.gameObject.activeSelf);
		}
	}

	public void ChangeHeight(int height)
	{
		myWidget.height = height;
	}
}
