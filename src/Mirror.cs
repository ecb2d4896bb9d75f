using UnityEngine;

/// <summary>
/// Copies the module fitted in the nearest slot before it, so that module counts twice.
/// </summary>
[CreateAssetMenu(fileName = "Mirror", menuName = "Mode/Special/Mirror", order = 2)]
public class Mirror : ModulePrototype
{
    /// <summary>
    /// Index of the slot this Mirror copies: the nearest earlier slot holding a module that is not
    /// a Mirror, or -1 when there is none.
    /// </summary>
    public int GetMirrorValue(ModulePrototypeInterLayer[] modules, int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            if (modules[i] != null && modules[i].module != null && !(modules[i].module is Mirror))
            {
                return i;
            }
        }
        return -1;
    }

    public string GetInteractionString(ModulePrototypeInterLayer[] modules, int index)
    {
        int mirrorValue = GetMirrorValue(modules, index);
        string copied = mirrorValue != -1 ? modules[mirrorValue].SpriteName : string.Empty;
        return "Mirror\n" + GetBasicStatsString(modules) + $"Mirror:{copied}" + "\n" + GetCostString(modules);
    }
}
