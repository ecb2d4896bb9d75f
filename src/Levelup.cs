/*
 * Raises every other module in a set by the summed LevelUpVal of all LevelUp entries in it,
 * swapping each one for the database asset at the higher level. It also builds a text summary of
 * LevelUp interactions. It supplies the LevelUp counter that the other modules' effect builders
 * call.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelUp", menuName = "Mode/Special/LevelUp", order = 1)]
public class LevelUp : ModulePrototype
{
    [Tooltip("На сколько уровней улучшать моды")]
    public int LevelUpVal;

    public string GetInteractionString(ModulePrototypeInterLayer[] modules)
    {
        // Holds the header, base stats and own value, followed by one ':value|type' segment for
        // each other LevelUp entry.
        string basicStats = "LevelUp\n" + GetBasicStatsString(modules) + $"LevelUpVal:{LevelUpVal}";
        bool selfFound = false;
        for (int m = 0; m < modules.Length; m++)
            if (!selfFound && modules[m].GetType() == GetType())
            {
                selfFound = true;
            }
            else
            {
                ModulePrototypeInterLayer mode = modules[m];
                if (modules[m].module is Mirror)
                {
                    var mirrOffset = (modules[m].module as Mirror).GetMirrorValue(modules, m);
                    if (mirrOffset != -1)
                        mode = modules[mirrOffset];
                }

                if (mode.module is LevelUp)
                    basicStats += $":{(mode.module as LevelUp).LevelUpVal}|{modules[m].GetType()}";
            }

        return basicStats + "\n" + GetCostString(modules);
    }

    /// <summary>
    /// Sums LevelUpVal over all LevelUp entries, then rewrites the list in place. LUObj is the last
    /// LevelUp found and is only the instance used to call LevelUpMod. For example, values 1 and 2
    /// raise a level-2 module to level 5.
    /// </summary>
    public static void LevelUpModules(ref System.Collections.Generic.List<ModulePrototypeInterLayer> list)
    {
        int LevelUpVal = 0;
        LevelUp LUObj = null;
        foreach (ModulePrototypeInterLayer m in list)
            if (m.module is LevelUp)
            {
                LUObj = m.module as LevelUp;
                LevelUpVal += (m.module as LevelUp).LevelUpVal;
            }

        // A total of zero, including when there is no LevelUp entry, returns before LUObj is used
        // and leaves the list unchanged.
        if (LevelUpVal == 0)
            return;
        for (int i = 0; i < list.Count; i++)
            list[i] = LUObj.LevelUpMod(list[i], LevelUpVal);
    }

    ModulePrototypeInterLayer LevelUpMod(ModulePrototypeInterLayer module, int levels)
    {
        // LevelUp entries are returned unchanged, so they never level themselves.
        if (module.module is LevelUp)
            return module;

        // Builds a new entry rather than editing the old one; only the looked-up asset and
        // IsModStable carry over.
        ModulePrototypeInterLayer leveledUp = new ModulePrototypeInterLayer
        {
            module = ScriptableObjectDatabase.GetModuleS(module.module.SpriteName, module.module.level + levels),
            IsModStable = module.IsModStable
        };

        // Reaching level 5 does not broadcast; level 6 or higher does.
        if (leveledUp.level > 5)
        {
            Messenger.Broadcast("level_up_module_achiv", MessengerMode.DONT_REQUIRE_LISTENER);
        }

        return leveledUp;
    }

    internal static void MakeDescStringForMe(ModulePrototypeInterLayer mode, ref int levelsToLevelUp, ref string levelUpDesc)
    {
        // Only increments the counter; levelUpDesc is not modified.
        if (mode.module is LevelUp)
            levelsToLevelUp++;
    }
}
