using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tower made by fitting Modules on a basis; LockModules are the fitted slots it locks.
/// </summary>
public class Combo : ScriptableObject
{
    public TowerType MyTowerType;
    public GameObject Prefab;
    public Basis TowerBasis;
    public List<ModulePrototype> Modules = new List<ModulePrototype>();
    public List<ModulePrototype> LockModules = new List<ModulePrototype>();

    /// <summary>
    /// The modules' sprite names, which are also the names the player's modules start with.
    /// </summary>
    public List<string> GetModulesAsString()
    {
        return Modules.ConvertAll(x => x.SpriteName);
    }
}
