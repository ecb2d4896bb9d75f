using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>What the editor did when it linked a scene: objects with components, their empty links filled.</summary>
public static class SceneKit
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A new object named <paramref name="name"/> under <paramref name="parent"/> carrying T, its empty links filled.</summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        Fill(c);
        return c;
    }

    /// <summary>
    /// Fills each empty serialized field of a Component or GameObject type with a child object carrying it
    /// (the game's own component types get their links filled too, two levels deep); empty lists and arrays
    /// are made, as Unity's serializer does.
    /// </summary>
    public static void Fill(Component c, int depth = 2)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                object value = f.GetValue(c);
                if (value is UnityEngine.Object o && o != null) continue;
                if (value == null && f.FieldType.IsArray)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                else if (f.FieldType == typeof(GameObject))
                    f.SetValue(c, Child(c, f.Name).gameObject);
                else if (f.FieldType == typeof(Transform))
                    f.SetValue(c, Child(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                {
                    Component added = Child(c, f.Name).gameObject.AddComponent(f.FieldType);
                    f.SetValue(c, added);
                    if (depth > 0 && f.FieldType.Assembly == c.GetType().Assembly) Fill(added, depth - 1);
                }
            }
    }

    static Transform Child(Component c, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(c.transform, false);
        return go.transform;
    }
}
