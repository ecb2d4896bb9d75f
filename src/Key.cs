/*
 * Serializable lookup key made of a tower type, an element and an extra number, with value
 * equality for use in dictionaries and comparisons.
 */
using System;
using UnityEngine;

[Serializable]
public class Key
{
    public TowerType MyTowerType;
    public ElementType MyElementType;
    public int AdditionalKey;

    public Key(TowerType type, ElementType element, int additionalID)
    {
        MyTowerType = type;
        MyElementType = element;
        AdditionalKey = additionalID;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        Key k = (Key)obj;
        // Any two non-positive extra keys count as equal, so 0 and -1 match while 1 and 2 do not.
        return MyTowerType == k.MyTowerType && MyElementType == k.MyElementType &&
               ((AdditionalKey == k.AdditionalKey) || (AdditionalKey <= 0 && k.AdditionalKey <= 0));
    }

    public override int GetHashCode()
    {
        // The extra key is left out of the hash, so keys that are equal under the rule above still
        // hash the same.
        return ((int)MyTowerType << 2) ^ (int)MyElementType;
    }
}
