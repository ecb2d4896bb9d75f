/*
 * Element asset holding stat bonuses and a table of damage it takes from each element. A lazily
 * built static cache finds the asset for an ElementType. ApplyElement scales a TowerStats by one
 * element's bonuses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewElement", menuName = "Create Element", order = 3)]
public class Element : ScriptableObject
{
    private static Dictionary<ElementType, Element> _allElements;

    public ElementType EType;

    public float DamageBonus;
    public float AtkSpeedBonus;
    public float[] DamageK;
    public float RangeBonus;
    public float AOEBonus;

    public float CostBonus;

    /// <summary>
    /// The first call builds the cache from every loaded Element and keeps the first asset found
    /// for each type. Later calls reuse the cache, so assets loaded afterwards are not seen, and a
    /// type with no asset throws KeyNotFoundException.
    /// </summary>
    public static Element GetElement(ElementType type)
    {
        if (_allElements == null)
        {
            Element[] all = Resources.FindObjectsOfTypeAll<Element>();
            _allElements = new Dictionary<ElementType, Element>();

            foreach (ElementType elementType in Enum.GetValues(typeof(ElementType)))
            {
                foreach (Element item in all)
                {
                    if (item.EType == elementType)
                    {
                        _allElements.Add(elementType, item);
                        break;
                    }
                }
            }
        }

        return _allElements[type];
    }

    public float CalculateIncomingDamage(float damage, ElementType atkElement)
    {
        // DamageK is indexed by the attacking element's enum number, so it needs one entry per
        // ElementType value up to the largest.
        return damage * DamageK[(int)atkElement];
    }

    /// <summary>
    /// Pairs Air with Earth and Fire with Water; None and any other value give None.
    /// </summary>
    public static ElementType GetOppositeElement(ElementType et)
    {
        switch (et)
        {
            case ElementType.Air:
                return ElementType.Earth;
            case ElementType.Earth:
                return ElementType.Air;
            case ElementType.Fire:
                return ElementType.Water;
            case ElementType.Water:
                return ElementType.Fire;
            case ElementType.None:
                return ElementType.None;
            default:
                return ElementType.None;
        }
    }

    public static void ApplyElement(TowerStats result, Element myElement)
    {
        // Cost is cut down to an int after scaling: cost 100 with CostBonus 0.25 gives 125.
        result.Cost = (int)(result.Cost * (1 + myElement.CostBonus));
        // Every level's damage, attack speed, range and area are scaled; damage 10 with
        // DamageBonus 0.2 becomes 12. The loop count comes from Damage, so the other arrays must
        // be at least as long.
        for (int i = 0; i < result.Damage.Length; i++)
        {
            result.Damage[i] *= 1 + myElement.DamageBonus;
            result.AtkSpeed[i] *= 1 + myElement.AtkSpeedBonus;
            result.Range[i] *= 1 + myElement.RangeBonus;
            result.AOE[i] *= 1 + myElement.AOEBonus;
        }
        result.MyElementType = myElement.EType;
    }
}
