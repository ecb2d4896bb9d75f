/*
 * A status bar that shows gold and crystal counts from messenger events and pops up a timed
 * description frame for either currency. It also manages a rewarded-ad button. Update shows the
 * button only when an ad is loaded, AdDelay has passed since the time saved in preferences, and
 * more than one mission is complete. The rewarded callback only enqueues a coroutine, which Update
 * starts on a later frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StatusPanelView : MonoBehaviour
{
    [SerializeField]
    private UILabel goldLabel;
    [SerializeField]
    private UILabel vipMoneyLabel;
    [SerializeField]
    private float positionX1;
    [SerializeField]
    private float positionX2;

    [SerializeField]
    private GameObject AdButton;
    [SerializeField]
    private UILabel countReward;
    private bool isAdLoaded;
    private const string placementId = "rewardedVideo";
    private bool timeComlite = false;

    private const long AdDelay = 12000000000; // 20 minutes in ticks

    public int rewardFactor = 2;

    private int temp;

    string MainKeyReward = "ca-app-pub-0000000000000000~0000000000";
	string DopKeyReward = "ca-app-pub-0000000000000000/0000000000";

	/// <summary>
	/// Static, so the queue is shared by every instance; whichever instance updates first starts
	/// the queued coroutines.
	/// </summary>
	public static readonly Queue<IEnumerator> ExecuteOnMainThread = new Queue<IEnumerator>();

    [SerializeField]
    private GameObject DescriptionObject;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private float timeToHide = 2;
    private IEnumerator hidEnum;

    private void Awake()
    {
        Messenger<int>.AddListener("gold_update_event", UpdateGold);

        Messenger<int>.AddListener("crystal_update_event", CrystalUpdated);

        DescriptionObject.SetActive(false);
        AdButton.gameObject.SetActive(false);
    }

	private void LoadReward()
	{
	}

    private void UpdateGold(int gold)
    {
        goldLabel.text = gold.ToString();
    }

    private void CrystalUpdated(int vipMoney)
    {
        vipMoneyLabel.text = vipMoney.ToString();
    }

	private bool AddIsLoaded
	{
		get
		{
			return isAdLoaded;
		}
	}

    private void Update()
    {
        if (AdButton.gameObject.activeInHierarchy)
        {
            if (!AddIsLoaded)
            {
                AdButton.gameObject.SetActive(false);
            }
        }

        if (!timeComlite)
        {
            // SAVE_TIME holds DateTime ticks as a string. Its default of 0 lets the first check
            // pass at once; otherwise the button waits until now exceeds the saved time plus
            // AdDelay.
            if (System.DateTime.Now.Ticks > Convert.ToInt64(PlayerPrefs.GetString("SAVE_TIME", "0")) + AdDelay)
            {
                timeComlite = true;
            }
        }
      
        // temp is stored for the later reward broadcast. For example, rewardFactor 2 with 5
        // missions complete shows "+10".
        if (AddIsLoaded && timeComlite && !AdButton.gameObject.activeInHierarchy && PlayerDataHolder.Link.GetCountMissionsComplite > 1)
        {
            timeComlite = false;
            temp = rewardFactor * PlayerDataHolder.Link.GetCountMissionsComplite;
            countReward.text = "+" + temp;
            
            AdButton.GetComponent<SimpleButton>().onClick.Clear();
            AdButton.GetComponent<SimpleButton>().onClick.Add(new EventDelegate(ShowAdmob));
            AdButton.gameObject.SetActive(true);

        }
        else
        {
            // Hides a visible button as soon as any showing condition fails.
            if (AdButton.gameObject.activeInHierarchy && (!AddIsLoaded || !timeComlite || PlayerDataHolder.Link.GetCountMissionsComplite <= 1))
            {
                AdButton.gameObject.SetActive(false);
            }
        }

		// Each queued coroutine is started on this component, so it runs inside Unity's frame loop
		// and stops if this object is destroyed.
		while (ExecuteOnMainThread.Count > 0) 
		{
			StartCoroutine(ExecuteOnMainThread.Dequeue ());
		}
    }

    private void OnDestroy()
    {
        Messenger<int>.RemoveListener("gold_update_event", UpdateGold);
        Messenger<int>.RemoveListener("crystal_update_event", CrystalUpdated);
    }

    public void ShowCrystalDescription()
    {
        ShowDescription(I2.Loc.ScriptLocalization.Get("cristal_description"), true);
    }

    public void ShowGoldDescription()
    {
        ShowDescription(I2.Loc.ScriptLocalization.Get("gold_description"), false);
    }

    private void ShowDescription(string message, bool isFirst)
    {
        // A new description cancels the pending hide and plays the disappear animation. It then
        // deactivates the frame so the appear animation starts fresh.
        if (hidEnum != null)
        {
            StopCoroutine(hidEnum);
            HidDescription();
            DescriptionObject.SetActive(false);
        }

        DescriptionObject.SetActive(true);
        // The crystal description sits at positionX1 and the gold description at positionX2.
        DescriptionObject.transform.localPosition = new Vector3(isFirst == true ? positionX1 : positionX2, DescriptionObject.transform.localPosition.y, DescriptionObject.transform.localPosition.z);
        animator.Play("frame_Appear");
        descriptionLabel.text = message;

        hidEnum = HideEnumerator();
        StartCoroutine(hidEnum);
    }

    private IEnumerator HideEnumerator()
    {
        yield return new WaitForSeconds(timeToHide);
        HidDescription();
    }

    private void HidDescription()
    {
        animator.Play("frame_Disappear");
    }

    public void ShowAdmob()
    {
		StartCoroutine (ShowAdmobEnum());
    }

	/// <summary>
	/// After two end-of-frame waits, this hides the button and saves the current time, so the next
	/// offer waits AdDelay again.
	/// </summary>
	IEnumerator ShowAdmobEnum()
	{
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
        AdButton.gameObject.SetActive(false);
        timeComlite = false;
        PlayerPrefs.SetString("SAVE_TIME", System.DateTime.Now.Ticks + string.Empty);
        PlayerPrefs.Save();
	}

    public void OnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("OnAdLoaded");
		isAdLoaded = true;
    }

    public void OnAdRewarded(object sender, EventArgs args)
    {

		ExecuteOnMainThread.Enqueue (enumer ());
    }

	/// <summary>
	/// After half a second, this clears the loaded flag and grants temp gold, the amount computed
	/// when the button was last shown.
	/// </summary>
	IEnumerator enumer()
	{
		yield return new WaitForSeconds (0.5f);
		isAdLoaded = false;
		Messenger<int>.Broadcast("add_gold_event", temp, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
