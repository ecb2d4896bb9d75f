/*
 * Unlocks platform achievements and submits an endless-mode score through Unity's Social API. It
 * reacts to Messenger events about prototypes and the encyclopedia, and it reads stored statistics
 * and PlayerPrefs flags. Awake registers the static instance and hides the two buttons. Start
 * either signs in or, if a session already exists, runs CheckAllAchivements and shows the buttons.
 * Every unlock goes through UnlockAchievement, which drops the request when the user is not
 * authenticated and otherwise starts a coroutine that reports 100% progress for ids not yet in
 * unlockUchevement. Once that list is large enough, the coroutine also requests Platina.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayGamesScript : MonoBehaviour
{
    /// <summary>
    /// Both buttons are hidden in Awake and shown only after the local user is found to be
    /// authenticated.
    /// </summary>
    [SerializeField] GameObject AchivementsButton;
    [SerializeField] GameObject RecordButton;

    private const string putFirstElement = "YOUR_ACHIEVEMENT_ID_PUT_FIRST_ELEMENT";
    private const string putFirstModule = "YOUR_ACHIEVEMENT_ID_PUT_FIRST_MODULE";
    private const string ThreeStarsAtLastRound = "YOUR_ACHIEVEMENT_ID_THREE_STARS_AT_LAST_ROUND";
    private const string OneSoulAtLastRound = "YOUR_ACHIEVEMENT_ID_ONE_SOUL_AT_LAST_ROUND";
    private const string UseTenDoor = "YOUR_ACHIEVEMENT_ID_USE_TEN_DOOR";
    private const string UpgradeBasis = "YOUR_ACHIEVEMENT_ID_UPGRADE_BASIS";
    private const string Kill100 = "YOUR_ACHIEVEMENT_ID_KILL_100";
    private const string Kill1000 = "YOUR_ACHIEVEMENT_ID_KILL_1000";
    private const string PutThreeMods = "YOUR_ACHIEVEMENT_ID_PUT_THREE_MODS";
    private const string FullUpgrade = "YOUR_ACHIEVEMENT_ID_FULL_UPGRADE";
    private const string Kill10000 = "YOUR_ACHIEVEMENT_ID_KILL_10000";
    private const string BreakTheLaw = "YOUR_ACHIEVEMENT_ID_BREAK_THE_LAW";
    private const string TakeLevel40 = "YOUR_ACHIEVEMENT_ID_TAKE_LEVEL_40";
    private const string TakeLevel60 = "YOUR_ACHIEVEMENT_ID_TAKE_LEVEL_60";
    private const string TakeLevel80 = "YOUR_ACHIEVEMENT_ID_TAKE_LEVEL_80";
    private const string SixBasisInGame = "YOUR_ACHIEVEMENT_ID_SIX_BASIS_IN_GAME";
    private const string AllBasisInGame = "YOUR_ACHIEVEMENT_ID_ALL_BASIS_IN_GAME";
    private const string EqualModule = "YOUR_ACHIEVEMENT_ID_EQUAL_MODULE";
    private const string Bassis30Lvl = "YOUR_ACHIEVEMENT_ID_BASIS_30_LVL";
    private const string ModuleLevel9 = "YOUR_ACHIEVEMENT_ID_MODULE_LEVEL_9";
    private const string ReadBook = "YOUR_ACHIEVEMENT_ID_READ_BOOK";
    private const string Open9Basis = "YOUR_ACHIEVEMENT_ID_OPEN_9_BASIS";
    private const string InfinityLevel50 = "YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_50";
    private const string InfinityLevel100 = "YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_100";
    private const string InfinityLevel150 = "YOUR_ACHIEVEMENT_ID_INFINITY_LEVEL_150";
    private const string LevelWithOutSpesialArea = "YOUR_ACHIEVEMENT_ID_LEVEL_WITHOUT_SPECIAL_AREA";
    /// <summary>
    /// This constant is also used as a PlayerPrefs key: CheckAllAchivements unlocks SoulHack when
    /// that key holds 1.
    /// </summary>
    public const string SoulHack = "YOUR_ACHIEVEMENT_ID_SOUL_HACK";
    private const string WatchRewardVideo40 = "YOUR_ACHIEVEMENT_ID_WATCH_REWARD_VIDEO_40";
    private const string WatchRewardVideo = "YOUR_ACHIEVEMENT_ID_WATCH_REWARD_VIDEO";
    private const string Platina = "YOUR_ACHIEVEMENT_ID_PLATINA";

    /// <summary>
    /// PlayerPrefs key for the endless level reached. INFINITY_SAVE_TAG holds the last level
    /// TrySendRecord submitted, so comparing the two shows whether a new score is due.
    /// </summary>
    public static string INFINITY_TAG = "INFINIT_LEVEL_new";
    public static string INFINITY_SAVE_TAG = "INFINIT_SAVE_LEVEL_new";

    private const string leaderBordId = "YOUR_LEADERBOARD_ID";
    /// <summary>
    /// Set by the most recently awakened instance. The static ShowAchievementsUI calls through it,
    /// so an instance must have run Awake before that call.
    /// </summary>
    public static PlayGamesScript link;
    private static System.Action<bool> aud;
    /// <summary>
    /// Holds ids reported successfully this session plus ids the server listed as completed after
    /// sign-in. A request for an id already here is skipped, and the Count of this list drives the
    /// Platina check.
    /// </summary>
    private List<string> unlockUchevement = new List<string>();

    /// <summary>
    /// PlayerPrefs keys read by CheckAllAchivements; BreakTheLaw needs both of them to hold 1.
    /// </summary>
    public static string KillBuyLaser = "kill_buy_laser";
    public static string KillBuyRocket = "kill_buy_rocket";

    /// <summary>
    /// Mission levels that count as having the special drop area; CheckForUseDropArea compares the
    /// stored start mission against this list.
    /// </summary>
    public static List<int> missionWithSpesialDropArea = new List<int>() { 71, 72, 73, 74, 75, 76, 77, 78, 79, 80 };

    /// <summary>
    /// Sets DontUseSpesialDropArea to 1 when the stored start mission is in the list, and this
    /// method never sets it back to 0. For example, start_mission_level 73 sets the flag, while 70
    /// leaves it at 0. A flag of 1 later unlocks LevelWithOutSpesialArea.
    /// </summary>
    public static void CheckForUseDropArea()
    {
        if (PlayerPrefs.GetInt("DontUseSpesialDropArea", 0) == 0)
        {
            if (missionWithSpesialDropArea.Contains(PlayerPrefs.GetInt("start_mission_level", 1)))
            {
                PlayerPrefs.SetInt("DontUseSpesialDropArea", 1);
            }
        }
    }

    private void Awake()
    {
        link = this;
        AchivementsButton.SetActive(false);
        RecordButton.SetActive(false);

        // The same four handlers are removed in OnDestroy, so a destroyed instance is no longer
        // called by these events.
        Messenger<Prototype, Element>.AddListener("element_in_prototype_updated", ElementUpdated);
        Messenger<Prototype, Upgrade>.AddListener("add_upgrade_to_prototype", AddUpgrade);
        Messenger<int>.AddListener("save_prototype_event", DopCheckPrototype); // т.к. два события должны выдать эти ачивки, то проверяем оба события
        Messenger<int>.AddListener("read_encyclopedia", CheckEncyclopedia);
    }
    private void CheckEncyclopedia(int count)
    {
        // The test is strictly greater than 9: a count of 10 unlocks ReadBook, and 9 does not.
        if (count > 9)
        {
            UnlockAchievement(ReadBook, "ReadBook");
        }
    }
    private void DopCheckPrototype(int index)
    {
        CheckPrototype(DataHolder.Link.GetPrototype(index));
    }

    private void OnDestroy()
    {
        Messenger<Prototype, Element>.RemoveListener("element_in_prototype_updated", ElementUpdated);
        Messenger<Prototype, Upgrade>.RemoveListener("add_upgrade_to_prototype", AddUpgrade);
        Messenger<int>.RemoveListener("save_prototype_event", DopCheckPrototype);
        Messenger<int>.RemoveListener("read_encyclopedia", CheckEncyclopedia);
    }

    private void AddUpgrade(Prototype prototype, Upgrade up)
    {
        UnlockAchievement(UpgradeBasis, "UpgradeBasis");
        // Strictly greater than 28, so a prototype needs 29 upgrades for Bassis30Lvl. UpgradeBasis
        // is requested on every upgrade and skipped once it is in unlockUchevement.
        if (prototype.MyUpgrades.Count > 28)
        {
            UnlockAchievement(Bassis30Lvl, "Bassis30Lvl");
        }
        CheckPrototype(prototype);
    }

    private void ElementUpdated(Prototype prototype, Element element)
    {
        // Only an element whose type is not None counts; setting the slot to None unlocks nothing
        // and skips the prototype checks.
        if (element.EType != ElementType.None)
        {
            UnlockAchievement(putFirstElement, "putFirstElement");
            CheckPrototype(prototype);
        }
    }

    /// <summary>
    /// Scans the five MyModes slots in one pass. countMod counts filled slots. equalMods turns
    /// false when two adjacent filled slots differ in sprite name or in IsModStable. countLevelUp
    /// counts LevelUp modules. moduleLvl keeps the last slot index that holds a level-5 module
    /// which is not a LevelUp.
    /// </summary>
    private void CheckPrototype(Prototype prototype)
    {
        if (prototype == null) return;
        if (prototype.MyBasis != null)
        {
            // подсчет и первый модуль
            int countMod = 0;
            bool equalMods = true;
            int countLevelUp = 0;
            int moduleLvl = -1;
            for (int t = 0; t < 5; t++)
            {
                if (prototype.MyModes[t] != null)
                {
                    countMod++;
                }
                // Only adjacent pairs are compared. EqualModule is checked only when all five
                // slots are filled, and in that case every neighbouring pair takes part in the
                // comparison.
                if (t > 0 && prototype.MyModes[t] != null && prototype.MyModes[t - 1] != null)
                {
                    if (prototype.MyModes[t].module.SpriteName != prototype.MyModes[t - 1].module.SpriteName || prototype.MyModes[t].IsModStable != prototype.MyModes[t - 1].IsModStable)
                    {
                        equalMods = false;
                    }
                }
                if (prototype.MyModes[t] != null && prototype.MyModes[t].GetType() == typeof(LevelUp))
                {
                    countLevelUp++;
                }
                if (prototype.MyModes[t] != null && prototype.MyModes[t].level == 5 && prototype.MyModes[t].GetType() != typeof(LevelUp))
                {
                    moduleLvl = t;
                }
            }
            if (countMod > 0)
            {
                UnlockAchievement(putFirstModule, "putFirstModule");
            }
            if (countMod > 2)
            {
                UnlockAchievement(PutThreeMods, "PutThreeMods");
            }
            // These three achievements need all five slots filled. FullUpgrade also needs more
            // than 9 upgrades and an element that is not None. ModuleLevel9 needs four LevelUp
            // modules plus one other module at level 5: for example, four LevelUp modules and a
            // level-5 module in slot 4 give countLevelUp 4 and moduleLvl 4.
            if (countMod == 5)
            {
                if (prototype.MyUpgrades.Count > 9 && prototype.MyElement.EType != ElementType.None)
                {
                    UnlockAchievement(FullUpgrade, "FullUpgrade");
                }
                if (equalMods)
                {
                    UnlockAchievement(EqualModule, "EqualModule");
                }
                if (countLevelUp == 4 && moduleLvl != -1)
                {
                    UnlockAchievement(ModuleLevel9, "ModuleLevel9");
                }
            }
        }
    }

    /// <summary>
    /// When new_game is 0, an unauthenticated user is sent to SignIn. Otherwise only an existing
    /// session is used and no sign-in is started. In both cases the buttons are shown here only
    /// when the user is already authenticated; after SignIn they are shown in its callback.
    /// </summary>
    private void Start()
    {
        if (PlayerPrefs.GetInt("new_game") == 0)
        {
            if (!Social.localUser.authenticated)
            {
                SignIn();
            }
            else
            {
                CheckAllAchivements();
                AchivementsButton.SetActive(true);
                RecordButton.SetActive(true);
            }
        }
        else
        {
            if (Social.localUser.authenticated)
            {
                CheckAllAchivements();
                AchivementsButton.SetActive(true);
                RecordButton.SetActive(true);
            }
        }
    }

    private void SignIn()
    {
        Debug.Log("test N2");
        // On success this broadcasts PlayGamesAuthenticate, shows the buttons, and loads the
        // server's achievements. Completed ids are added to unlockUchevement before
        // CheckAllAchivements runs, so they are not reported again. On failure nothing happens and
        // the buttons stay hidden.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Authenticate");
                Messenger.Broadcast("PlayGamesAuthenticate", MessengerMode.DONT_REQUIRE_LISTENER);
                AchivementsButton.SetActive(true);
                RecordButton.SetActive(true);

                Social.LoadAchievements(achievements =>
                {
                    if (achievements != null && achievements.Length > 0)
                    {

                        Debug.Log("Got " + achievements.Length + " achievement instances");
                        string myAchievements = "My achievements:\n";
                        foreach (IAchievement achievement in achievements)
                        {
                            myAchievements += "\t" + achievement.id + " " + achievement.percentCompleted + " || ";
                            if (achievement.completed)
                            {
                                if (!unlockUchevement.Contains(achievement.id))
                                {
                                    Debug.Log("Ready " + achievement.id);
                                    unlockUchevement.Add(achievement.id);
                                }
                            }
                        }
                        Debug.Log(myAchievements);
                    }
                    // Runs even when the server returns no achievements.
                    CheckAllAchivements();
                });
            }
        });
    }

    /// <summary>
    /// type is used only in log output. The request is dropped silently while the user is not
    /// authenticated.
    /// </summary>
    public void UnlockAchievement(string id, string type)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        StartCoroutine(UnlockAchievementCour(id, type));
    }

    private IEnumerator UnlockAchievementCour(string id, string type)
    {
        Debug.LogError(id + " " + type);
        // The check against unlockUchevement runs only after this end-of-frame wait.
        yield return new WaitForEndOfFrame();


        if (!unlockUchevement.Contains(id))
        {
            Social.ReportProgress(id, 100.0d, (bool success) =>
            {
                // Checked again inside the callback because other coroutines may have added the
                // same id in the meantime. Only a successful report is recorded, so a failed id is
                // sent again on a later request.
                if (!unlockUchevement.Contains(id) && success)
                {
                    Debug.Log(type + " " + success);
                    unlockUchevement.Add(id);
                }
            });
        }
        // Runs whether or not this id was new. Once 29 or more ids are known, every request also
        // asks for Platina. The id != Platina test stops the Platina request from asking for
        // itself again.
        if (unlockUchevement.Count >= 29 && id != Platina)
        {
            UnlockAchievement(Platina, "Platina");
        }
    }

    /// <summary>
    /// Refreshes all achievement checks through link before opening the platform's achievements
    /// screen.
    /// </summary>
    public static void ShowAchievementsUI()
    {
        PlayGamesScript.link.CheckAllAchivements();
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// The result of the report is ignored.
    /// </summary>
    public static void AddScoreToLeaderboard(string leaderboardId, long score)
    {
        Social.ReportScore(score, leaderboardId, (bool success) =>
        {
        });
    }
    public static void ShowLeaderboardsUI()
    {
        Social.ShowLeaderboardUI();
    }
    /// <summary>
    /// Each threshold is strictly greater-than, and the tiers are nested, so a higher tier also
    /// requests the lower ones. For example, 1000 kills give only Kill100, while 1001 kills add
    /// Kill1000.
    /// </summary>
    public void CheckAllAchivements()
    {
        Debug.Log("CheckAllAchivements");

        // Open9Basis uses the same more-than-10 completed missions threshold as TakeLevel40 below.
        if (PlayerDataHolder.Link.GetCountMissionsComplite > 10)
        {
            UnlockAchievement(Open9Basis, "Open9Basis");
        }

        if (StatisticsManager.Link.ENEMIES_KILLED > 100)
        {
            UnlockAchievement(Kill100, "Kill100");
            if (StatisticsManager.Link.ENEMIES_KILLED > 1000)
            {

                UnlockAchievement(Kill1000, "Kill1000");
                if (StatisticsManager.Link.ENEMIES_KILLED > 10000)
                {

                    UnlockAchievement(Kill10000, "Kill10000");
                }
            }
        }

        if (StatisticsManager.Link.DOOR_OPENED > 10)
        {

            UnlockAchievement(UseTenDoor, "UseTenDoor");
        }

        // OneSoulAtLastRound needs at least one star in the last game and LAST_GAME_SOUL_SAFE
        // equal to exactly 1.
        if (StatisticsManager.Link.LAST_GAME_STARS > 0 && StatisticsManager.Link.LAST_GAME_SOUL_SAFE == 1)
        {

            UnlockAchievement(OneSoulAtLastRound, "OneSoulAtLastRound");
        }

        if (StatisticsManager.Link.LAST_GAME_STARS == 3)
        {

            UnlockAchievement(ThreeStarsAtLastRound, "ThreeStarsAtLastRound");
        }
        Debug.Log("GetCountMissionComplite " + PlayerDataHolder.Link.GetCountMissionsComplite);
        // 11 completed missions unlock TakeLevel40, 21 add TakeLevel60, and 30 add TakeLevel80.
        if (PlayerDataHolder.Link.GetCountMissionsComplite > 10)
        {

            UnlockAchievement(TakeLevel40, "TakeLevel40");

            if (PlayerDataHolder.Link.GetCountMissionsComplite > 20)
            {

                UnlockAchievement(TakeLevel60, "TakeLevel60");

                if (PlayerDataHolder.Link.GetCountMissionsComplite > 29)
                {

                    UnlockAchievement(TakeLevel80, "TakeLevel80");

                }
            }
        }

        if (PlayerPrefs.GetInt(KillBuyLaser, 0) == 1 && PlayerPrefs.GetInt(KillBuyRocket, 0) == 1)
        {

            UnlockAchievement(BreakTheLaw, "BreakTheLaw");
        }

        // 6 unique bases in one game unlock SixBasisInGame, and 9 add AllBasisInGame.
        if (StatisticsManager.Link.CountUniqBasisInOneGame > 5)
        {

            UnlockAchievement(SixBasisInGame, "SixBasisInGame");

            if (StatisticsManager.Link.CountUniqBasisInOneGame > 8)
            {

                UnlockAchievement(AllBasisInGame, "AllBasisInGame");

            }
        }

        // A show_reward_video count of 1 unlocks WatchRewardVideo, and 40 also unlocks
        // WatchRewardVideo40.
        if (PlayerPrefs.GetInt("show_reward_video", 0) > 0)
        {
            UnlockAchievement(WatchRewardVideo, "WatchRewardVideo");
            if (PlayerPrefs.GetInt("show_reward_video", 0) > 39)
            {
                UnlockAchievement(WatchRewardVideo40, "WatchRewardVideo40");
            }

        }

        if (PlayerPrefs.GetInt("DontUseSpesialDropArea", 0) == 1)
        {
            UnlockAchievement(LevelWithOutSpesialArea, "LevelWithOutSpesialArea");
        }

        if (PlayerPrefs.GetInt(SoulHack, 0) == 1)
        {
            UnlockAchievement(SoulHack, "SoulHack");
        }

        // The leaderboard and endless-level checks run after every pass through the achievement
        // checks.
        TrySendRecord();
    }




    /// <summary>
    /// Submits the endless level only when it differs from the last submitted value. The new value
    /// is stored before the report and the report's outcome is ignored, so a failed submission is
    /// not repeated until the level changes. Level 120, for example, unlocks InfinityLevel50 and
    /// InfinityLevel100 but not InfinityLevel150.
    /// </summary>
    void TrySendRecord()
    {
        int lvl = PlayerPrefs.GetInt(INFINITY_TAG, 0);
        if (lvl != PlayerPrefs.GetInt(INFINITY_SAVE_TAG, 0))
        {
            PlayerPrefs.SetInt(INFINITY_SAVE_TAG, lvl);
            AddScoreToLeaderboard(leaderBordId, lvl);
        }

        if (lvl > 49)
        {

            UnlockAchievement(InfinityLevel50, "InfinityLevel50");
            if (lvl > 99)
            {

                UnlockAchievement(InfinityLevel100, "InfinityLevel100");
                if (lvl > 149)
                {

                    UnlockAchievement(InfinityLevel150, "InfinityLevel150");

                }
            }
        }
    }

    private void UgradeTower()
    {
    }

    private void PutFirstElement()
    {

    }
    private void PutFirstModule()
    {

    }
}
