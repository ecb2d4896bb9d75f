/*
 * Opens a dialog when the "show_confirm_window" message brings an optional action and a text.
 * Given an action, the negative button shows and the positive one moves to x -192. Given null,
 * only the positive button shows, centred at x 0. Confirming runs the action once and then hides
 * the window, and each hide clears the stored action.
 */
using System;
using UnityEngine;

public class ConfirmWindow : PanelView
{
	private Action confirmAction;
    [SerializeField]
    private UILabel messageLabel;

	[SerializeField]
	private GameObject negativButton;
    [SerializeField]
    private Transform positivButton;
	public override void Hide()
	{
		confirmAction = null;
		gameObject.SetActive(false);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
	}

    private void ShowConfirm(Action action, string message)
    {
		negativButton.SetActive(action != null);
        positivButton.localPosition = new Vector3((action != null) ? -192f : 0f, positivButton.localPosition.y, positivButton.localPosition.z);
        messageLabel.text = message;

        confirmAction = action;
        Show();
    }

	void Awake()
	{
		Messenger<Action, string>.AddListener("show_confirm_window", ShowConfirm);
		// The window subscribes first and then starts hidden, so it appears only when a request
		// arrives.
		Hide();
	}

	void OnDestroy()
	{
		Messenger<Action, string>.RemoveListener("show_confirm_window", ShowConfirm);
	}

	public void ConfirmClick()
	{
		if(confirmAction == null)
		{
			Hide();
			return;
		}

        confirmAction();
		Hide();
	}

	public void CloseClick()
	{
		Messenger<string, float>.Broadcast("Play_sound", "bubble_red_tap", 0.2f, MessengerMode.DONT_REQUIRE_LISTENER);
		Hide();
	}
}
