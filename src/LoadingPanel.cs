/*
 * Runs a loading curtain made of two halves. Show returns them to the closed positions captured in
 * Awake. An animated Hide waits half a second, slides the halves apart and deactivates the panel
 * when the lower half arrives.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LoadingPanel : MonoBehaviour, IPanelControl 
{
    #region Fields

    [SerializeField]
    private UIPanel myPanel;

    [SerializeField]
    private Transform up;

    [SerializeField]
    private Transform down;

    private const float timeToFullOpen = 2f;

    private const float timeToSmallOpen = 0.7f;

    private Vector3 upClosedPosition;

    private Vector3 downClosedPosition;

    private void Awake()
    {
        upClosedPosition = up.localPosition;
        downClosedPosition = down.localPosition;
    }

    #endregion
    #region IPanelControl

    public int Depth 
    {
        get { return myPanel.depth; }
    }

    public void Hide(bool withAnimation = true) 
    {        
        if (withAnimation) 
        {
            StartCoroutine(HideAnimation());
        } 
        else 
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator HideAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        // Both halves move to ±540 local y over timeToFullOpen seconds; only the lower tween's
        // completion deactivates the object.
        up.DOLocalMoveY(540f, timeToFullOpen);
        down.DOLocalMoveY(-540f, timeToFullOpen)
            .OnComplete(() => 
        {
            gameObject.SetActive(false);
        });
    }

    public void Show(int widgetDepth, object[] parametres = null) 
    {
        myPanel.depth = widgetDepth;
        gameObject.SetActive(true);
        // Stopping the pending hide coroutine and killing both tweens keeps an earlier hide from
        // deactivating the panel after it is shown again.
        StopAllCoroutines();
        up.DOKill();
        down.DOKill();
        up.localPosition = upClosedPosition;
        down.localPosition = downClosedPosition;
    }
    #endregion
}
