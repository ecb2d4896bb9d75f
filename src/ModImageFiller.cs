/*
 * Derives names from mod name strings, where an "Unstable" marker flags an unstable mod and the
 * text after the last underscore is its level. SliceAndFill shows a crack overlay for unstable
 * mods and sets the sprite to the marker-free name. GetClearModuleName strips the marker, then
 * cuts off the level. The file also holds a title-case helper and a list comparer that ignores
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ModImageFiller
{
    public const string UnstableKey = "Unstable";

	public static void SliceAndFill(UISprite mainImage, GameObject crackImage, string modName)
    {		
		crackImage.SetActive(!IsModStable(modName));
		mainImage.spriteName = GetStableModName(modName);
	}

    public static bool IsModStable(string modName)
    {
        // Contains is an ordinal, case-sensitive match, so a lowercase "unstable" counts as
        // stable.
        return !modName.Contains(UnstableKey);
    }

    public static string GetStableModName(string modName)
    {
        if (IsModStable(modName))
        {
            return modName;
        }
        else return modName.Replace(UnstableKey, string.Empty);
    }

    /// <summary>
    /// Example: "UnstableAbc_2" loses the marker to become "Abc_2", then loses the level to become
    /// "Abc".
    /// </summary>
    public static string GetClearModuleName(string modName)
    {
        modName = GetStableModName(modName);
        modName = ParseModuleObjectName(modName);
        return modName;
    }

    /// <summary>
    /// Needs an underscore: with none, LastIndexOf gives -1 and Substring throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string ParseModuleObjectName(string modName)
    {
        return modName.Substring(0, modName.LastIndexOf('_'));
    }

    public static string ParseModLevel(string modName)
    {
        // Example: for "abc_12" the last underscore is at 3, so it takes 6 - 3 - 1 = 2 chars from
        // index 4, giving "12"; with no underscore the whole string is returned.
        return modName.Substring(modName.LastIndexOf('_') + 1, modName.Length - modName.LastIndexOf('_') - 1);
    }

    public static string ToTitleCase(this string target)
    {
        // Needs a non-empty string, since reading index 0 of "" throws.
        return target[0].ToString().ToUpper() + target.Substring(1).ToLower();
    }

    /// <summary>
    /// Checks that both lists hold the same elements with the same counts, in any order. It counts
    /// each element of the first list, then takes one off per match in the second. Example: [x,x,y]
    /// against [x,y,y] counts {x:2,y:1}, then {x:1,y:1}, then {x:1}, and the last y is not found,
    /// so the result is false.
    /// </summary>
    public static bool CompareLists<T>(this List<T> aListA, List<T> aListB)
    {
        // Either list being null gives false, even when both are null.
        if (aListA == null || aListB == null || aListA.Count != aListB.Count)
            return false;
        if (aListA.Count == 0)
            return true;

        // Keys use the default equality comparer for T; a null element throws when used as a key.
        Dictionary<T, int> lookUp = new Dictionary<T, int>();
       
        for (int i = 0; i<aListA.Count; i++)
        {
            int count = 0;
            if (!lookUp.TryGetValue(aListA[i], out count))
            {
                lookUp.Add(aListA[i], 1);
                continue;
            }
            lookUp[aListA[i]] = count + 1;
        }

        for (int i = 0; i<aListB.Count; i++)
        {
            int count = 0;
            if (!lookUp.TryGetValue(aListB[i], out count))
            {
                return false;
            }
            count--;
            // A key whose count reaches zero is removed, so a later extra copy in the second list
            // misses the lookup and fails.
            if (count <= 0)
                lookUp.Remove(aListB[i]);
            else
                lookUp[aListB[i]] = count;
        }
        // Any key left over means the first list had an element the second list lacked.
        return lookUp.Count == 0;
    }
}
