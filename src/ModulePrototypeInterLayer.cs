/*
 * Serializable wrapper pairing a module asset with a stability flag. It forwards the module's
 * type, sprite name, level and cost, falling back to null, empty or zero when no module is set.
 */
using System;
using UnityEngine;

//Класс для интуитивной работы с модами внутри башни


[Serializable]
public class ModulePrototypeInterLayer
{

    public ModulePrototype module;
    public bool IsModStable;

    

    /// <summary>
    /// This hides object.GetType with new, so it returns the wrapped module's type, or null, only
    /// when called through this class; called through an object reference it still returns the
    /// wrapper type.
    /// </summary>
    public new Type GetType()
    {
        if (module == null)
            return null;
        return module.GetType();
    }

    public string SpriteName
    {
        get
        {
            if (module == null)
                return string.Empty;

            return module.SpriteName;
        }
    }
    public int level
    {
        get
        {
            if (module == null)
                return 0;
            return module.level;
        }
    }

    public float AddOnCost
    {
        get
        {
            if (module == null)
                return 0;
            return module.AddOnCost;
        }
    }

}
