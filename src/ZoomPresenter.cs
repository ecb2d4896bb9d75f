/*
 * Drives a zoom side panel. The zoom buttons broadcast ChangeZoom, false for in and true for out,
 * without requiring a listener. ToggleHide slides the background 103 units left of its start X or
 * back, and flips the icon. Start waits two end-of-frames, records the start X, then hides the
 * panel.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ZoomPresenter : MonoBehaviour {

	[SerializeField]
	private Transform bg;
	[SerializeField]
	private Transform icon;

	private const float timeToAnimate = 0.3f;

	private float startPosition;
	private Tweener tweener;
	private bool isShown = true;

	private void Start() {
		StartCoroutine(FHide());
	}

	private IEnumerator FHide() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		startPosition = bg.localPosition.x;
		ToggleHide();
	}

	public void ZoomIn() {
		Messenger<bool>.Broadcast("ChangeZoom", false, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void ZoomOut() {
		Messenger<bool>.Broadcast("ChangeZoom", true, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public void ToggleHide() {
		// A call made while a slide is running does nothing, so isShown stays in step with the
		// position.
		if (tweener != null) return;
		icon.DOScaleX(isShown ? 1 : -1, timeToAnimate);
		tweener = bg.DOLocalMoveX(isShown ? startPosition - 103f : startPosition, timeToAnimate).OnComplete(() =>
		{
			isShown = !isShown;
			tweener = null;
		});
	}
}
