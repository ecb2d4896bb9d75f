/*
 * Runs the double-gold video offer on the end-of-level panel. When the last wave of a mission
 * above level 2 finishes, it initializes the ads SDK, subscribes to its loaded and rewarded events
 * and requests a video. InitAndShow fills the view and shows the button only on a win with a
 * loaded video. The reward callback then doubles the shown gold. Start registers the wave listener
 * and hides the view, and OnDestroy removes the listener and the ad subscriptions.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds.Api;
using System.Collections.Generic;

public class EndGamePresenter : MonoBehaviour {
	[SerializeField]
	private EndGameView view;
	
	[SerializeField]
	private SimpleButton           AdmobButton;	//Кнопка удвоить золото с помощью видео

	private RewardBasedVideoAd     rewardBasedVideoAd;

	#region MyKeyAdmob
	private  string                MainKeyReward      = "YOUR_ADMOB_APP_ID";   //обычная  Reward
	private  string				   DopKeyReward		  = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";//дополнительная   Reward
	#endregion
	#region DeffaultVariable
	/// <summary>
	/// Gold taken from the last InitAndShow call, kept so the reward callback can double it.
	/// </summary>
	int									  tmpGold;
	/// <summary>
	/// Set only by the SDK's loaded event; InitAndShow requires both this flag and IsLoaded()
	/// before it offers the button.
	/// </summary>
	private bool						 rewardIsLoaded  = false;   // загружена ли реклама
	#endregion
	
	public int soul = 30;
	
	private void Start() {
		Messenger<short, bool>.AddListener("new_wave_complite", WaveSpawnComplite);
		Hide();
	}

	//Загружаем рекламу
	private void WaveSpawnComplite(short waveIndex, bool isLast) {
		//нужно ли загружать рекламу?
		if ( DataHolder.Link.mission.Level > 2 && isLast) {
			//инициализаци€
			MobileAds.Initialize(MainKeyReward);
			rewardBasedVideoAd = RewardBasedVideoAd.Instance;

			//создаем подписку на дополнительный вид рекламы
			rewardBasedVideoAd.OnAdLoaded += OnAdLoaded;
			rewardBasedVideoAd.OnAdRewarded += OnAdRewarded;
			//загоружаем рекламу
			LoadReward();
		}
	}

	public void InitAndShow(int stars, object[] parametres) {
		view.Show(stars, parametres);

		// parametres[0] must be a boxed int, since any other type throws InvalidCastException
		// here.
		tmpGold = (int) parametres[0];

		GameObject obj = GameObject.Find("MapCreator");
		if (obj != null) {
			obj.SetActive(false);
		}

		GameObject combine = GameObject.Find("CombineMesh");
		if (combine != null) {
			combine.SetActive(false);
		}

		//если реклама загружена и мы выиграли, то показываем кнопку
		if (stars > 0 && rewardBasedVideoAd != null && rewardBasedVideoAd.IsLoaded() && rewardIsLoaded) {
			AdmobButton.gameObject.SetActive(true);
		} else {
			AdmobButton.gameObject.SetActive(false);
		}
	}

	private void OnDestroy() {
		Messenger<short, bool>.RemoveListener("new_wave_complite", WaveSpawnComplite);
		//удал€ем подписку
		if (rewardBasedVideoAd != null) {
			rewardBasedVideoAd.OnAdLoaded -= OnAdLoaded;
			rewardBasedVideoAd.OnAdRewarded -= OnAdRewarded;
		}
		rewardBasedVideoAd = null;
	}

	//Загрузка видео
	void LoadReward(){
		rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), DopKeyReward);
	}

	private void Hide() {
		view.Hide(false);
	}

	public void ShowRewardVideo() {
		StartCoroutine(ShowAdmobEnum());
	}
	
	#region IENUMERATORS
	private IEnumerator ShowAdmobEnum() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		AdmobButton.gameObject.SetActive(false);

		if (rewardBasedVideoAd != null) {
			//если видео загуржено, то показываем его
			if (rewardBasedVideoAd.IsLoaded()) {
				rewardBasedVideoAd.Show();
				
				// Counts every started video in PlayerPrefs, so the count outlives the session.
				PlayerPrefs.SetInt("show_reward_video", PlayerPrefs.GetInt("show_reward_video", 0) + 1);
			} else {
				//если видео не загружено, то загружаем его повторно
				LoadReward ();
				Debug.LogError ("rewardBasedVideoAd loading error");
			}
		}
	}
	#endregion

	#region ADRErnaLReWard
	public void OnAdLoaded(object sender, EventArgs args) {
		rewardIsLoaded = true;
	}
	
	public void OnAdRewarded(object sender, EventArgs args) {
		AdmobButton.gameObject.SetActive(false);
		// Example: with tmpGold 50 the label shows 100, while the next line adds 50 to the
		// player's gold.
		view.SetGold(tmpGold*2);
		PlayerDataHolder.Link.AddGoLd(tmpGold);
		//если награда получена, то рассылаем сообщение
		Messenger.Broadcast("watch_video_achiv", MessengerMode.DONT_REQUIRE_LISTENER);

	}
	#endregion
}
