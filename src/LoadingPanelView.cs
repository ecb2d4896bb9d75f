/*
 * Loading screen made of two halves. show_loading_view snaps both halves to the centre, activates
 * the panel and brings it to the front. hide_loading_view slides the halves apart and then
 * deactivates the panel.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LoadingPanelView : MonoBehaviour
{
    [SerializeField]
    private Transform up;
    [SerializeField]
    private Transform down;
    public const float OpenDelay = 1f;
    public const float TimeToFullOpen = 2f;


	private void Awake()
	{
		Messenger.AddListener("show_loading_view", ShowLoadingView);
		Messenger.AddListener("hide_loading_view", HideLoadingView);
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener("show_loading_view", ShowLoadingView);
		Messenger.RemoveListener("hide_loading_view", HideLoadingView);
	}

	public void HideLoadingView()
    {
        StartCoroutine(HideEnum());
    }

    /// <summary>
    /// After OpenDelay the halves move to y ±540 over TimeToFullOpen, and the panel deactivates
    /// when the lower half arrives; the delay runs on scaled time.
    /// </summary>
    private IEnumerator HideEnum()
    {
        yield return new WaitForSeconds(OpenDelay);
        up.DOLocalMoveY(540, TimeToFullOpen);
        down.DOLocalMoveY(-540, TimeToFullOpen).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void ShowLoadingView()
    {
        up.transform.localPosition = Vector3.zero;
        down.transform.localPosition = Vector3.zero;
        this.gameObject.SetActive(true);
        NGUITools.BringForward(gameObject);
    }
}
