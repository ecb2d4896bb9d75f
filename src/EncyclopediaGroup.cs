/*
 * Manages one collapsible group of encyclopedia menu items. CheckItem unlocks matching items and
 * sets their new-notice, and the group shows its own notice while a child is unread. Expanding
 * stacks only the unlocked children 60 units apart below the header and sizes the group to fit,
 * while collapsing shrinks it to the header. Item clicks are relayed through OnMenuItemClickEvent,
 * and header clicks raise ResizeEvent so the owner can lay groups out again.
 */
using System;
using UnityEngine;

public class EncyclopediaGroup : MonoBehaviour
{
	[SerializeField]
	private UIWidget myWidget;

	[SerializeField]
	private EncyclopediaMenuItem[] childrens;

	[SerializeField]
	private GameObject notice;

	public const int childrenHeight = 60;
	public bool CanBeShown;

	public event Action ResizeEvent;
	public event Action<EncyclopediaMenuItem> OnMenuItemClickEvent;

	public int Height
	{
		get { return myWidget.height; }
		set { myWidget.height = value; }
	}

	/// <summary>
	/// Starts true, so the first ToggleShow collapses the group.
	/// </summary>
	private bool isOpen = true;

	void Awake()
	{
		foreach (var c in childrens)
			c.OnMenuItemClickEvent += OnMenuItemClick;
		notice.SetActive(false);
	}

	void OnDestroy()
	{
		foreach (var c in childrens)
			c.OnMenuItemClickEvent -= OnMenuItemClick;
	}

	/// <summary>
	/// wasNew tells whether the item had a notice when clicked; clearing it then re-evaluates the
	/// group notice.
	/// </summary>
	private void OnMenuItemClick(EncyclopediaMenuItem sender, bool wasNew)
	{
		if (wasNew)
		{
			sender.SetNewNotice(false);
			notice.SetActive(HasUnreadItems());
		}
		if (OnMenuItemClickEvent != null)
			OnMenuItemClickEvent(sender);
	}

	public void ChangeHeight()
	{
		foreach (var c in childrens)
			c.ChangeHeight(50);
	}

	public bool HasUnreadItems()
	{
		foreach (var c in childrens)
			if (c.NewItemNotice)
				return true;
		return false;
	}

	public bool SetActiveNode(string key)
	{
		foreach (var child in childrens)
			if (child.Key == key)
			{
				if (!isOpen)
					ToggleShow();
				child.OnClick();
				return true;
			}
		return false;
	}

	public bool CheckItem(EncyclopediaStages state, string key)
	{
		foreach (var v in childrens)
			if (key == v.Key)
			{
				CanBeShown = true;
				v.CanBeActive = true;
				v.SetNewNotice(state == EncyclopediaStages.New);
				if (!notice.activeSelf && state == EncyclopediaStages.New)
				{
					notice.SetActive(true);
				}
				return true;
			}

		return false;
	}

	public void ToggleShow(bool hideSelected = false)
	{
		if (isOpen)
		{
			Height = childrenHeight;
			foreach (var child in childrens)
			{
				child.gameObject.SetActive(false);
				if (hideSelected)
					child.SetSelected(false);
			}
		}
		else
		{
			var nextPosition = 1;
			foreach (var child in childrens)
			{
				if (child.CanBeActive)
				{
					child.gameObject.SetActive(true);
					// Example: three unlocked children sit at y -60, -120 and -180, nextPosition
					// ends at 4, and Height becomes 240, room for the header row plus three.
					child.transform.localPosition = new Vector3(child.transform.localPosition.x, -childrenHeight * nextPosition,
						child.transform.localPosition.z);
					nextPosition++;
				}
			}
			Height = childrenHeight * (nextPosition);
		}

		isOpen = !isOpen;
	}

	void OnClick()
	{
		ToggleShow();
		if (ResizeEvent != null)
			ResizeEvent();
	}
}
