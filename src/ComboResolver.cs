using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every combo tower and finds the one a set of fitted modules makes. The plain tower is
/// kept apart from Combos, which lists only the combos that modules make; every module set
/// makes at least the plain tower.
/// </summary>
public class ComboResolver : MonoBehaviour
{
    public static ComboResolver Link = null;

    public List<Combo> Combos = new List<Combo>();
    public Combo PlainTower;

    /// <summary>
    /// The first instance becomes Link and survives scene loads; a later copy removes itself.
    /// </summary>
    void Awake()
    {
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Returns null for a tower type that no combo builds.
    /// </summary>
    public static Combo GetCombo(TowerType type)
    {
        return type == TowerType.Default ? Link.PlainTower : Link.Combos.Find(x => x.MyTowerType == type);
    }

    /// <summary>
    /// A combo is made when each of its modules matches a different fitted module by type, so
    /// two Burn in a combo need two Burn fitted. Of the combos made, the one with most modules
    /// wins, the first listed on a tie. When no combo is made, the plain tower.
    /// </summary>
    public Combo ResolveCombo(List<ModulePrototypeInterLayer> modules)
    {
        Combo best = PlainTower;
        foreach (Combo combo in Combos)
        {
            if ((best == null || combo.Modules.Count > best.Modules.Count) && IsMadeBy(combo, modules))
            {
                best = combo;
            }
        }
        return best;
    }

    private static bool IsMadeBy(Combo combo, List<ModulePrototypeInterLayer> modules)
    {
        List<Type> fitted = new List<Type>();
        foreach (ModulePrototypeInterLayer m in modules)
        {
            if (m != null && m.module != null)
            {
                fitted.Add(m.GetType());
            }
        }
        foreach (ModulePrototype m in combo.Modules)
        {
            if (!fitted.Remove(m.GetType()))
            {
                return false;
            }
        }
        return true;
    }
}
