/// <summary>
/// Central table of string keys under which player values are stored: tutorial flags, settings,
/// statistics counters and translation key prefixes. Fixed keys are constants, while keys that
/// depend on a level, wave, zone, basis, log number or module type are built by the static methods
/// through string concatenation. Distinct arguments therefore give distinct keys, and the
/// constant's string value, not its C# name, is what identifies the stored entry.
/// </summary>
public static class AllPlayerPreffKeys
{
    public const string TUTORIAL_PLANET = "TUTORIAL_PLANET";
    public const string TUTORIAL_SHOP = "TUTORIAL_SHOP";
    public const string TUTORIAL_ENCYCLOPEDIA = "TUTORIAL_ENCYCLOPEDIA";
    public const string TUTORIAL_SKILL = "TUTORIAL_SKILL";
    public const string TUTORIAL_LABORATORY = "TUTORIAL_LABORATORY";
    public const string TUTORIAL_SELECT_PROTOTYPE = "TUTORIAL_SELECT_PROTOTYPE";
    public const string TUTORIAL_PROTOTYPE = "TUTORIAL_PROTOTYPE";
    public const string TUTORIAL_UPGRADE_PROTOTYPE = "TUTORIAL_UPGRADE_PROTOTYPE";

    public const string LANGUAGE = "LANGUAGE";

    public const string ENCYCLOPEDIA_LAST_WATCH_ITEM = "ENCYCLOPEDIA_LAST_WATCH_ITEM";

    public const string LAST_PLANET_ID = "LAST_PLANET_ID";

    #region Для переводов Encyclopedia

    /// <summary>
    /// These are prefixes ending in an underscore rather than complete keys; appending an
    /// identifier such as 5 to ELEMENT_TITLE_KEY yields "element/element_title_5".
    /// </summary>
    public const string ELEMENT_TITLE_KEY = "element/element_title_";
    public const string ELEMENT_DESCRIPTION_KEY = "element/element_description_";
    public const string MODULE_TITLE_KEY = "modules/module_title_";
    public const string MODULE_DESCRIPTION_KEY = "modules/module_description_";
    public const string MODULE_ADVANCED_DESCRIPTION_KEY = "modules/module_advanced_description_";

    public const string BASIS_TITLE_KEY = "basis/basis_title_";
    public const string BASIS_DESCRIPTION_KEY = "basis/basis_description_";

    #endregion

    public const string NONE = "None";
    /// <summary>
    /// The stored key is the string value, which is spelled differently from the constant name;
    /// renaming the constant is harmless, but editing the string changes the key itself.
    /// </summary>
    public const string COMBO_INSERTER_NOTIFICATOR = "cobmo_inserter_notificator";


    public const string CRYSTAL_DESCRIPTION = "cristal_description";
    public const string GOLD_DESCRIPTION = "gold_description";
    /// <summary>
    /// The constant name and its string value differ, so searches for this key must use
    /// "FirstTimeInMenu".
    /// </summary>
    public const string HAS_BEEN_IN_PROTOTYPE_PANEL = "FirstTimeInMenu";

    public const string LAST_GAME_SOUL_SAFE = "last_game_soul_safe";
    public const string IS_OLD_PLAYER = "is_old_player";
    public const string LAST_GAME_STARS = "last_game_stars";


    public const string DOOR_OPENED = "door_opened";


    public const string SHOWED_BASIS = "SHOWED_BASIS";
    public const string SHOWED_ELEMENT = "SHOWED_ELEMENT";
    public const string SHOWED_MODULE = "SHOWED_MODULE";
    public const string FIRST_GAME = "FIRST_GAME";

    #region Лутбоксы
    public const string LAST_CHESTS_UPDATE = "LAST_CHESTS_UPDATE";
    public const string TIME_CHESTS_COUNT = "TIME_CHESTS_COUNT";
    #endregion

    /// <summary>
    /// Example: LevelTriesKey(3) returns "LEVEL_3_TRIES"; a negative level gives "LEVEL_-1_TRIES",
    /// since the number is concatenated as is.
    /// </summary>
    public static string LevelTriesKey(int level)
    {
        return "LEVEL_" + level + "_TRIES";
    }

    #region Статистика
    /// <summary>
    /// Selects which of the three per-module suffixes ModeKey appends.
    /// </summary>
    public enum ModeKeyType
    {
        USES = 0,
        WINS = 1,
        BUY = 2,
    }

    public const string ID = "PLAYER_ID";
    public const string GAMES_PLAYED = "GAMES_PLAYED";
    public const string APP_STARTED = "APP_STARTED";
    public const string ENEMIES_KILLED = "ENEMIES_KILLED";
    public const string TOWERS_BUILD = "TOWERS_BUILD";
    public const string TOWERS_SOLD = "TOWERS_SOLD";
    public const string ENERGY_SPENT = "ENERGY_SPENT";
    public const string GAMES_WON = "GAMES_WON";
    public const string SOULS_LOST = "SOULS_LOST";
    public const string GOLD_EARNED = "GOLD_EARNED";
    public const string GOLD_BOUGHT = "GOLD_BOUGHT";
    public const string GOLD_ADVETISED = "GOLD_ADVETISED";
    public const string CRYSTAL_EARNED = "CRYSTAL_EARNED";
    public const string CRYSTAL_BOUGHT = "CRYSTAL_BOUGHT";
    public const string GOLD_SPENT = "GOLD_SPENT";
    public const string MAX_DAMAGE = "MAX_DAMAGE";
    public const string FINISHED_WITH_MORE_SOULS = "FINISHED_WITH_MORE_SOULS";
    public const string MAX_ENERGY = "MAX_ENERGY";
    public const string WAVES_ELEMINATED = "WAVES_ELEMINATED";
    public const string LEVELS_COMPLETED = "LEVELS_COMPLETED";
    public const string MISSION_SELECTION_TIME = "MISSION_SELECTION_TIME";
    public const string PROTOTYPE_PANEL_TIME = "PROTOTYPE_PANEL_TIME";
    public const string APP_TIME = "APP_TIME";
    public const string GAME_TIME = "GAME_TIME";
    public const string MODE_BUY_ORDER = "MODE_BUY_ORDER";
    public const string LOGS_COUNT = "LOGS_COUNT";
    public const string SHOWED_UPGRADE = "SHOWED_UPGRADE";
    public const string HAS_MODES = "HAS_MODES";
    public const string HAS_ELEMENT = "HAS_ELEMENT";
    #endregion

    // для поллучения конкретного ключа для конкретного мода
    public static string ModeKey(ModulePrototype mod, ModeKeyType type)
    {
        // Uses the runtime type name, so all instances of the same module subclass share one key
        // per ModeKeyType, and a null mod throws before the switch.
        string name = mod.GetType().Name + "_";

        switch (type)
        {
            case ModeKeyType.BUY:
                return name + "BUY";
            case ModeKeyType.USES:
                return name + "USES";
            case ModeKeyType.WINS:
                return name + "WINS";
            // Reached only for integers cast to ModeKeyType outside 0 to 2, which then all share
            // the key "Error".
            default:
                return "Error";
        }
    }

    /// <summary>
    /// BasisUses is keyed by name while BasisDamage is keyed by number, so the two never produce
    /// the same key for one basis.
    /// </summary>
    public static string BasisUses(string basisName)
    {
        return "BASIS_" + basisName + "_USES";
    }

    public static string BasisDamage(int basisNum)
    {
        return "BASIS_" + basisNum + "_DAMAGE";
    }

    /// <summary>
    /// Example: DropZoneDamage(1, 4) returns "LEVEL_1_ZONE_4_DAMAGE". It shares the "LEVEL_" prefix
    /// with LevelTriesKey and LevelWaveLoses, but their suffixes keep the keys apart.
    /// </summary>
    public static string DropZoneDamage(int level, int zone)
    {
        return "LEVEL_" + level + "_ZONE_" + zone + "_DAMAGE";
    }

    public static string LevelWaveLoses(int level, int wave)
    {
        return "LEVEL_" + level + "_LOST_ON_WAVE_" + wave;
    }

    /// <summary>
    /// Example: Log(0) returns "LOG_0"; LOGS_COUNT is a separate fixed key.
    /// </summary>
    public static string Log(int logNum)
    {
        return "LOG_" + logNum;
    }
}
