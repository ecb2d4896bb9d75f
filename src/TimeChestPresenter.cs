/*
 * Hands out up to two timed reward chests, using a time value fetched over the web rather than the
 * device clock. On Start it reads the saved chest count and reference time from PlayerPrefs and
 * credits the chests earned since then. If fewer than two are ready, it runs a per-second
 * countdown to the next one. A click, when online and with a chest ready, fetches the time again
 * and grants a random reward from a weighted pool. It then shows the gift panel, decrements and
 * saves the count, and starts the timer if none was running. currentChestCount and the cooldown
 * handle are shared by the fetch, open and countdown coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TimeChestPresenter : MonoBehaviour
{
    [SerializeField]
    private AppUpdatePanel sourceForUpdateDate;

    [SerializeField]
    private UISprite connectionError;
    [SerializeField]
    private UILabel cdLabel;
    [SerializeField]
    private UILabel quantityLabel;
    [SerializeField]
    private UISprite chestSprite;

    [SerializeField]
    private Chest buffChest;
    /// <summary>
    /// The response body is parsed with Convert.ToInt64 as a count of seconds, so it must be a
    /// plain integer.
    /// </summary>
    private const string urlTime = "https://time100.ru/api.php";
    private const double timeBetweenChestsInSec = 28800; //8 часов
    /// <summary>
    /// Chests ready to open, from 0 to 2, saved under "TIME_CHESTS_COUNT".
    /// </summary>
    private int currentChestCount;

    /// <summary>
    /// A day index, seconds / 86400. It stays -1 after a failed fetch, and also when the saved
    /// count was already 2.
    /// </summary>
    public int currentDay = -1;

    [SerializeField]
    private List<Chest> chests20 = new List<Chest>();

    [SerializeField]
    private List<Chest> chests10 = new List<Chest>();

    /// <summary>
    /// Rebuilt as the weighted reward pool on every open.
    /// </summary>
    public List<Chest> result = new List<Chest>();

    private int cd;

    /// <summary>
    /// Online state is stored only as the visibility of the connection-error sprite. Setting it
    /// offline hides the error-free view by showing an empty chest, while the real count is kept in
    /// currentChestCount.
    /// </summary>
    private bool isActive { get { return !connectionError.gameObject.activeSelf; } 
        set { connectionError.gameObject.SetActive(!value); SetChestSprite(value ? currentChestCount : 0); }
    }

    private void SetChestSprite(int count)
    {
        // Any count outside 0 to 2 falls to the default and shows as empty.
        switch (count)
        {
            case 0:
                quantityLabel.text = "0/2";
                chestSprite.spriteName = "chests_empty";
                break;
            case 1:
                quantityLabel.text = "1/2";
                chestSprite.spriteName = "chests_half";
                break;
            case 2:
                quantityLabel.text = "2/2";
                chestSprite.spriteName = "chests_full";
                break;
            default:
                quantityLabel.text = "0/2";
                chestSprite.spriteName = "chests_empty";
                break;
        }
    }

    void Start()
    {
        // Labels stay blank until the time request answers.
        cdLabel.text = string.Empty;
        quantityLabel.text = string.Empty;
        StartCoroutine(GetTimeCorotine());
    }

    private IEnumerator GetTimeCorotine()
    {
        using (WWW www = new WWW(urlTime))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                cdLabel.text = I2.Loc.ScriptLocalization.Get("Ready");
                currentChestCount = PlayerPrefs.GetInt("TIME_CHESTS_COUNT", 0);

                // A full store of 2 skips the catch-up and the timer entirely.
                if (currentChestCount < 2)
                {
                    // Seconds since the saved reference time. With no saved value it is measured
                    // from 0, so a first run fills both slots.
                    double tmpDiff = System.Convert.ToInt64(www.text) - System.Convert.ToInt64(PlayerPrefs.GetString("LAST_CHESTS_UPDATE", "0"));
                    currentDay = (int)(System.Convert.ToInt64(www.text)/86400);
                    // Adds one chest per whole period elapsed, capped so the total never exceeds
                    // 2. Example: saved count 0 and tmpDiff 30000 give 30000 / 28800 = 1 chest.
                    // The timer then gets 28800 - 1200 = 27600 seconds.
                    currentChestCount += Mathf.Min((int)(tmpDiff / timeBetweenChestsInSec), 2 - currentChestCount);

                    if (currentChestCount != 2)
                    {
                        // The first countdown is only the rest of the current period; later ones
                        // are full periods.
                        cooldown = StartCoroutine(CooldownCorotine((int)(timeBetweenChestsInSec - tmpDiff % timeBetweenChestsInSec)));
                    }
                }
                // Also updates the chest sprite to the restored count.
                isActive = true;
            }
            else
            {
                currentDay = -1;
                isActive = false;
            }
        }  
    }

    /// <summary>
    /// Takes one off totalMinutes per minute of scaled time until it is 1 or less; e.g. 3.5 waits
    /// three times (3.5, 2.5, 1.5).
    /// </summary>
    private IEnumerator UpdateCooldown(double totalMinutes)
    {
        while (totalMinutes > 1d)
        {
            var ts = TimeSpan.FromMinutes(totalMinutes);
            totalMinutes--;
            yield return new WaitForSeconds(60f);
        }
    }

    private IEnumerator OpenChestAndSetTimeCorotine()
    {
        using (WWW www = new WWW(urlTime))
        {
            yield return www;
            // Cleared as soon as the request returns, success or not, so a failed open can be
            // retried with another click.
            isOpening = false;
            
            if (string.IsNullOrEmpty(www.error))
            {
                // chests20 is added twice and chests10 once, so with 3 and 2 entries the pool has
                // 8 and each chests20 entry has a 2/8 chance. A lost last game with fewer than 2
                // consumables adds buffChest twice, making it 2/10 in that example.
                result = new List<Chest>(chests20);
                result.AddRange(chests20);
                result.AddRange(chests10);
                if(!PlayerDataHolder.Link.LastGameWin && PlayerDataHolder.Link.ConsumableItems < 2)
                {
                    result.Add(buffChest);
                    result.Add(buffChest);
                }
                var addData = new TransactionData();
                addData.type = TransactionType.ARRAY;

                // The int overload of Random.Range excludes the upper bound, giving an index from
                // 0 to Count - 1.
                index = UnityEngine.Random.Range(0, result.Count);

                // Each non-zero reward kind becomes a child entry of the ARRAY transaction and is
                // credited to the player immediately, before the gift panel is shown.
                if (result[index].Gold > 0)
                {
                    addData.dataList.Add(new TransactionData());
                    addData.dataList[addData.dataList.Count-1].type = TransactionType.GOLD;
                    addData.dataList[addData.dataList.Count - 1].IntValue = result[index].Gold;
                    PlayerDataHolder.Link.AddGoLd(result[index].Gold);
                }

                if (result[index].Crystal > 0)
                {
                    addData.dataList.Add(new TransactionData());
                    addData.dataList[addData.dataList.Count - 1].type = TransactionType.CRYSTAL;
                    addData.dataList[addData.dataList.Count - 1].IntValue = result[index].Crystal;
                    PlayerDataHolder.Link.AddCrystals(result[index].Crystal);
                }

                if (result[index].Dust > 0)
                {
                    addData.dataList.Add(new TransactionData());
                    addData.dataList[addData.dataList.Count - 1].type = TransactionType.DUST;
                    addData.dataList[addData.dataList.Count - 1].IntValue = result[index].Dust;
                    PlayerDataHolder.Link.AddDust(result[index].Dust);
                }

                if (result[index].Buff > 0)
                {
                    addData.dataList.Add(new TransactionData());
                    addData.dataList[addData.dataList.Count - 1].type = TransactionType.BUFF;
                    addData.dataList[addData.dataList.Count - 1].IntValue = result[index].Buff;
                    PlayerDataHolder.Link.AddConsumableitems(result[index].Buff);
                }

                var modules = result[index].GetModulesByChest;

                if (modules.Count > 0)
                {
                    foreach (var module in modules)
                    {
                        addData.dataList.Add(new TransactionData());
                        addData.dataList[addData.dataList.Count - 1].type = TransactionType.MODULE;
                        // Module entries carry the module key as StringValue and its amount as
                        // IntValue.
                        addData.dataList[addData.dataList.Count - 1].StringValue = module.Key;
                        addData.dataList[addData.dataList.Count - 1].IntValue = module.Value;
                        PlayerDataHolder.Link.AddModule(module.Key, module.Value, false);
                    }
                }

                Messenger<object[]>.Broadcast("show_gift_panel", new object[] { addData }, MessengerMode.DONT_REQUIRE_LISTENER);

                // The count is saved with the start of the current timer period. Next launch
                // chests for the time elapsed since then are added to it.
                currentChestCount--;
                // The sprite shows the new count at once, and the running countdown, if any,
                // continues.
                SetChestSprite(currentChestCount);
                PlayerPrefs.SetInt("TIME_CHESTS_COUNT", currentChestCount);
                long now = Convert.ToInt64(www.text);
                // With no timer running (the store was full), the new period starts now. Otherwise
                // the saved time is rolled forward to the current period's start. Example: saved
                // 1000 and now 30000 give (30000 - 1000) % 28800 = 200, so 29800 is stored.
                PlayerPrefs.SetString("LAST_CHESTS_UPDATE", cooldown == null ? www.text
                    : (now - (now - Convert.ToInt64(PlayerPrefs.GetString("LAST_CHESTS_UPDATE", "0"))) % (long)timeBetweenChestsInSec).ToString());
                Messenger.Broadcast("open_time_chest_achiv", MessengerMode.DONT_REQUIRE_LISTENER);

                // A null handle means the store was full before this open, so a full period starts
                // counting now.
                if (cooldown == null)
                {
                    cooldown = StartCoroutine(CooldownCorotine((int)timeBetweenChestsInSec));
                }
            }
            else
            {
                Messenger<string>.Broadcast("show_toast", I2.Loc.ScriptLocalization.Get("Panels/Connection_error"), MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
    }

    /// <summary>
    /// Shows the remaining time each second, then adds a chest. It chains another full period until
    /// the count reaches 2.
    /// </summary>
    private IEnumerator CooldownCorotine(int timeToCooldown)
    {
        cdLabel.text = string.Empty;

        for (int i = timeToCooldown; i > 0; i--)
        {
            // Hours always get a leading "0", and minutes and seconds are padded to two digits.
            // Example: 27600 gives 7 h, 2400 % 3600 / 60 = 40 min and 0 s, shown as "07:40:00".
            cdLabel.text = "0" + (i / 3600) + ":" + ((i % 3600 / 60) > 9 ? string.Empty : "0") + (i % 3600 / 60) + ":" + ((i % 60) > 9 ? string.Empty : "0") + (i % 60);
            // Waits in scaled time, so a changed Time.timeScale changes the countdown speed.
            yield return new WaitForSeconds(1f);
        }

        currentChestCount++;
        SetChestSprite(currentChestCount);

        if (currentChestCount == 2)
        {
            cdLabel.text = I2.Loc.ScriptLocalization.Get("Ready");
            // A null handle tells the open coroutine that no countdown is running.
            cooldown = null;
        }
        else
            cooldown = StartCoroutine(CooldownCorotine((int)timeBetweenChestsInSec));
    }

    private int index;

    /// <summary>
    /// Handle of the running countdown; null when none is active.
    /// </summary>
    private Coroutine cooldown;

    /// <summary>
    /// Blocks a second open while a request is in flight.
    /// </summary>
    private bool isOpening;

    private void OnDisable()
    {
        // Deactivating the object stops its coroutines before isOpening can be reset, so it is
        // cleared here to keep clicks from being blocked for good.
        isOpening = false;
    }

    private void OnClick()
    {
        // Checks run in order: offline shows a connection toast, no chests shows a not-ready
        // toast, and an open already in progress ignores the click.
        if (isActive)
        {
            if (currentChestCount > 0)
            {
                if (!isOpening)
                {
                    isOpening = true;
                    StartCoroutine(OpenChestAndSetTimeCorotine());
                }
            }
            else
            {
                Messenger<string>.Broadcast("show_toast", I2.Loc.ScriptLocalization.Get("Panels/Chest_not_ready"), MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        else
        {
            Messenger<string>.Broadcast("show_toast", I2.Loc.ScriptLocalization.Get("Panels/Connection_error"), MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }
}
