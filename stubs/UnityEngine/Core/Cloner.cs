// Instantiate's deep copy: a GameObject with its children and every component's fields; references into the
// copied hierarchy point into the copy, others are kept; lists, arrays and [Serializable] objects are copied.
// Fields holding other reference types (dictionaries, delegates, ...) keep the new object's own value.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Keep = new object();
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly ConcurrentDictionary<Type, bool> plainCache = new ConcurrentDictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            foreach (GameObject g in source.Hierarchy(true))
            {
                var clone = new GameObject(g.name, true);
                map[g] = clone;
                foreach (Component c in g.components.Where(c => !c.destroyed))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.go = clone;
                    map[c] = cc;
                }
            }
            foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            root.sceneHandle = Engine.CurrentSceneHandle;
            Transform t = root.transform;
            t.parentTr = parent;
            if (parent != null) parent.children.Add(t);
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            Engine.Sync(root);
            return (Object)map[original];
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, ty =>
        {
            var list = new List<FieldInfo>();
            // Private fields are collected too, and only [NonSerialized] ones are skipped. Unity's
            // Instantiate copies only public or [SerializeField] fields and leaves the others at
            // their initial values.
            for (Type t = ty; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized));
            return list.ToArray();
        });

        static bool Plain(Type t) => plainCache.GetOrAdd(t, ty => ty.IsPrimitive || ty.IsEnum || ty == typeof(string)
            || (ty.IsValueType && Fields(ty).All(f => f.FieldType != ty && Plain(f.FieldType))));

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object v = Copy(f.GetValue(from), map);
                if (v != Keep) f.SetValue(to, v);
            }
        }

        static object Element(object item, Dictionary<object, object> map)
        {
            object c = Copy(item, map);
            return c == Keep ? item : c;
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy. Unity's serializer gives a null field of a
            // [Serializable] class a new default instance on Instantiate.
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object || v is string) return v;
            Type t = v.GetType();
            if (Plain(t)) return v;
            if (v is Array a && a.Rank == 1)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(Element(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (object item in (IList)v) n.Add(Element(item, map));
                return n;
            }
            if (t.IsValueType || (t.IsDefined(typeof(SerializableAttribute)) && !t.FullName.StartsWith("System.")))
            {
                object n = New(t);
                // The map makes a [Serializable] class object that is reached twice get copied
                // once and shared in the clone. Unity serializes such objects inline, so each
                // reference gets its own copy.
                if (!t.IsValueType) map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return Keep;
        }
    }
}
