/*
 * Drives a panel that offers a rewarded video for crystals and shows the selected skill's icon.
 * Start initializes the ads plugin and requests a video, and the load callback sets a flag. Update
 * shows the ad button once a video is loaded and the cooldown since the SAVE_TIME stamp has
 * passed. A click shows the video and restarts the cooldown. The reward callback queues a
 * coroutine that Update starts, which grants the crystals and requests the next video. The skill
 * icon follows the skill_is_modified message, registered in Awake and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public class ButtonsPanel : MonoBehaviour, IPanelControl
{
#pragma warning disable 0649

    [SerializeField]
    private UIPanel myPanel;

    [SerializeField]
    private GameObject AdsButton;
    [SerializeField]
    private UILabel adsLabel;

    [SerializeField]
    private UISprite skillSprite;

#pragma warning restore 0649
    private RewardBasedVideoAd rewardBasedVideoAd;
    private bool timeComlite = false;
    /// <summary>
    /// In DateTime ticks of 100 ns, 12,000,000,000 is 1200 seconds, a 20 minute cooldown.
    /// </summary>
    private const long AdDelay = 12000000000;


    /// <summary>
    /// Coroutines queued by ad callbacks are started from Update, so their work runs inside the
    /// Unity frame loop.
    /// </summary>
    public static readonly Queue<IEnumerator> ExecuteOnMainThread = new Queue<IEnumerator>();

    private void Awake()
    {
        Messenger.AddListener("skill_is_modified", SkillIsModified);
        AdsButton.SetActive(false);
    }

    string MainKeyReward = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
    string DopKeyReward = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    private int temp = 0;
    private bool isloading = false;

    private void Update()
    {
        if (AdsButton.activeInHierarchy && !AddIsLoaded)
        {
            AdsButton.SetActive(false);
        }

        if (!timeComlite)
        {
            // A missing SAVE_TIME reads as 0, so the cooldown counts as passed on the first run.
            if (DateTime.Now.Ticks > Convert.ToInt64(PlayerPrefs.GetString("SAVE_TIME", "0")) + AdDelay)
            {
                timeComlite = true;
            }
        }

        if (AddIsLoaded && timeComlite && !AdsButton.activeInHierarchy)
        {
            // Clearing the flag does not hide the button on the next frame: while SAVE_TIME is
            // unchanged the check above sets it true again, so only a new SAVE_TIME from
            // ShowAdmobEnum ends the offer.
            timeComlite = false;
            // The reward amount is captured now, so the crystals granted match the number shown on
            // the button.
            temp = PlayerDataHolder.Link.ADSRewarCrystals;
            AdsButton.GetComponent<SimpleButton>().onClick.Clear();
            AdsButton.GetComponent<SimpleButton>().onClick.Add(new EventDelegate(ShowAdmob));
            adsLabel.text = "+" + temp;
            AdsButton.SetActive(true);
        }
        else if (AdsButton.activeInHierarchy)
        {
            if (!AddIsLoaded || !timeComlite)
            {
                AdsButton.SetActive(false);
            }
        }

        while (ExecuteOnMainThread.Count > 0)
        {
            StartCoroutine(ExecuteOnMainThread.Dequeue());
        }
    }

    private bool AddIsLoaded {
        get
        {
            return isloading;
        }
    }


    public void OnAdLoaded(object sender, EventArgs args)
    {
        isloading = true;
    }
    public void OnAdRewarded(object sender, EventArgs args)
    {
        ExecuteOnMainThread.Enqueue(enumer());
    }
    
    IEnumerator enumer()
    {

        // After a half-second pause, the loaded flag is cleared and a new video requested before
        // the captured amount is credited.
        yield return new WaitForSeconds(0.5f);  
        isloading = false;
        LoadReward();
        PlayerDataHolder.Link.AddCrystals(temp);
        Messenger.Broadcast("watch_video_achiv");
    }
    
    public void ShowAdmob()
    {
        StartCoroutine(ShowAdmobEnum());
    }

    IEnumerator ShowAdmobEnum()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        AdsButton.SetActive(false);

        if (isloading && rewardBasedVideoAd.IsLoaded())
        {
            rewardBasedVideoAd.Show();
            PlayerPrefs.SetInt("show_reward_video", PlayerPrefs.GetInt("show_reward_video", 0) + 1);
        }
        else
        {
            LoadReward();
            Debug.LogError("rewardBasedVideoAd loading error");
        }

        // Both branches restart the cooldown, so a failed show also keeps the offer hidden for
        // another 20 minutes.
        timeComlite = false;
        PlayerPrefs.SetString("SAVE_TIME", DateTime.Now.Ticks + string.Empty);
        PlayerPrefs.Save();
    }

    private void LoadReward()
    {
        // Create an empty ad request.
        rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), DopKeyReward);
    }

    private void Start()
    {
        // Initialize the Google Mobile Ads Unity plugin.
        MobileAds.Initialize(MainKeyReward);

        // Get singleton reward based video ad reference.
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideoAd.OnAdLoaded += OnAdLoaded;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideoAd.OnAdRewarded += OnAdRewarded;

        LoadReward();

        SkillIsModified();
    }

    private void OnDestroy()
    {
        if (rewardBasedVideoAd != null)
        {
            rewardBasedVideoAd.OnAdLoaded -= OnAdLoaded;
            rewardBasedVideoAd.OnAdRewarded -= OnAdRewarded;
        }
        Messenger.RemoveListener("skill_is_modified", SkillIsModified);
    }

    private void SkillIsModified()
    {
        // The default skill value maps to the dd icon, Energy to the energy icon, and any other
        // skill to the stun icon.
        skillSprite.spriteName = PlayerDataHolder.Link.SelectSkill == default(SkillType) ? "skill_dd_icon" : PlayerDataHolder.Link.SelectSkill == SkillType.Energy ? "skill_energy_icon" : "skill_stun_icon";
    }

    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
    }

    public void Hide(bool withAnimation = true)
    {
        gameObject.SetActive(false);
    }

    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;
        gameObject.SetActive(true);
    }
}
