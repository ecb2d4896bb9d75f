/*
 * Serves two message-driven popups on one panel: a yes/no confirm window opened by
 * "show_confirm_window" and a transient toast opened by "show_toast". Both share the isShow flag,
 * so while either is visible, further requests of either kind are dropped rather than queued. The
 * confirm window opens and closes through StaticWindowShower animations; the toast slides and
 * fades in, waits, then slides and fades out by itself and deactivates the whole object.
 */
using System;
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class ConfirmPanel : MonoBehaviour, IPanelControl
{
	[SerializeField] private UIPanel myPanel;
	[SerializeField] private Transform leftBoreder;
	[SerializeField] private Transform rightBorder;
	[SerializeField] private UITexture blackBg;
	[SerializeField] private UIWidget container;
	[SerializeField] private GameObject panelBg;
	[SerializeField] private UILabel titleLabel;

	[SerializeField] private UIWidget tostContianer;

	[SerializeField] private Collider exitCollider;

	[SerializeField] private GameObject windowObject;

	[SerializeField] private UILabel toastLabel;

	public int Depth
	{
		get { return myPanel.depth; }
	}

	private int absBorderPosition;
	private Action onYesClick;

	private const int depth = 800;
	private const float timeToAnimate = 0.5f;
	private const float timeToToast = 1.5f;

	private bool isShow;

	void Start()
	{
		Messenger<string, Action>.AddListener("show_confirm_window", InitConfirm);
		Messenger<string>.AddListener("show_toast", InitToast);
		// Captured once at startup and passed to every open animation as the border position.
		absBorderPosition = (int)(rightBorder.transform.localPosition.x);
		Hide(false);
	}

	void OnDestroy()
	{
		Messenger<string, Action>.RemoveListener("show_confirm_window", InitConfirm);
		Messenger<string>.RemoveListener("show_toast", InitToast);
	}

	/// <summary>
	/// Toast timeline: a 0.5 s rise from y -300 while fading in, a 1.5 s hold, then a 0.5 s rise to
	/// y 300 while fading out, about 2.5 s in all; isShow stays set until the fade-out completes.
	/// </summary>
	private void InitToast(string text)
	{
		if (isShow) return;
		isShow = true;
		windowObject.SetActive(false);
		tostContianer.alpha = 0;
		tostContianer.transform.localPosition = new Vector3(0, -300f, 0);
		toastLabel.text = text;
		myPanel.depth = depth;
		gameObject.SetActive(true);
		tostContianer.gameObject.SetActive(true);
		tostContianer.transform.DOLocalMoveY(0, timeToAnimate);

		DOTween.To(() => tostContianer.alpha, x => tostContianer.alpha = x, 1f, timeToAnimate)
			.OnComplete(() =>
			{
				StartCoroutine(HideToastCorotine());
			});
	}

	IEnumerator HideToastCorotine()
	{
		yield return new WaitForSeconds(timeToToast);
		tostContianer.transform.DOLocalMoveY(300f, timeToAnimate);

		DOTween.To(() => tostContianer.alpha, x => tostContianer.alpha = x, 0f, timeToAnimate)
			.OnComplete(() =>
			{
				isShow = false;
				tostContianer.gameObject.SetActive(false);
				windowObject.SetActive(false);
				gameObject.SetActive(false);
			});
	}

	private void InitConfirm(string text, Action action)
	{
		if (isShow) return;
		isShow = true;
		titleLabel.text = text;

		// The stored callback runs only if yes is pressed, and the next confirm request replaces
		// it.
		onYesClick = action;

		Show(depth);
	}



	public void Hide(bool withAnimation = true)
	{
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
		isShow = false;
		// Without animation, the toast and window children are switched off at once as well.
		if (!withAnimation)
		{
			tostContianer.gameObject.SetActive(false);
			windowObject.SetActive(false);
		}
	}

	public void Show(int widgetDepth, object[] parametres = null)
	{
		tostContianer.gameObject.SetActive(false);
		windowObject.SetActive(true);
		myPanel.depth = widgetDepth;

		StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
	}

	/// <summary>
	/// Runs the callback before hiding, and hides without animation.
	/// </summary>
	public void OnYesClick()
	{
		if (onYesClick != null)
			onYesClick();

		Hide(false);
	}

	public void NoButtonClick()
	{
		Hide();
	}
}
