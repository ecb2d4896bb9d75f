/*
 * Asset list of Effect entries, looked up by a whole Key or by tower type, element and extra
 * number. Both indexers scan the list and return the first match, or the default value of Effect
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EffectsDictionary", menuName = "Effects Dictionary", order = 10)]
public class EffectsDictionary : ScriptableObject
{
    public List<Effect> Effects;
    #region indexors
    public Effect this[Key key]
    {
        get
        {
            return Effects.Find(delegate (Effect x) { return x.MyKey.Equals(key); });
        }
    }
    public Effect this[TowerType MyTowerType, ElementType MyElementType, int AdditionalKey]
    {
        get
        {
            return Effects.Find(delegate (Effect x) { return x.MyKey.MyTowerType == MyTowerType && x.MyKey.MyElementType == MyElementType && x.MyKey.AdditionalKey == AdditionalKey; });
        }
    }
    #endregion indexors
}
