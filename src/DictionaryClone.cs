/*
 * Builds a copy of a string-to-int dictionary by adding each key with its current value to a new
 * dictionary.
 */
using System.Collections.Generic;

public static class DictionaryClone
{
    public static Dictionary<string, int> ExtensionCopy(this Dictionary<string, int> copiedDictionary)
    {
        // The new dictionary uses the default string comparer, whatever comparer the source was
        // built with; a null source throws when Keys is read.
        var newList = new Dictionary<string, int>();
        foreach (var element in copiedDictionary.Keys)
        {
            newList.Add(element, copiedDictionary[element]);
        }
        return newList;
    }
}
