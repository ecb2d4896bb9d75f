// Stand-in for UnityEngine.JsonUtility with Unity's rules: public and [SerializeField] fields of [Serializable]
// classes and structs, arrays and lists, enums as numbers; no properties, no dictionaries, no null objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var options = new JsonSerializerOptions { WriteIndented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return WriteObject(obj, 0).ToJsonString(options);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object obj = Activator.CreateInstance(type, true);
            // Malformed text throws System.Text.Json's JsonException here, and a top-level value
            // that is not an object leaves every field at its default, whereas Unity throws
            // ArgumentException in both cases.
            ReadObject(JsonNode.Parse(json) as JsonObject, obj);
            return obj;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool inList = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            Type e = ElementType(t);
            if (e != null) return !inList && Serializable(e, true);
            return !t.IsAbstract && !t.IsInterface && !t.FullName.StartsWith("System.")
                && (t.IsDefined(typeof(SerializableAttribute)) || (t.IsValueType && t.Assembly == typeof(Object).Assembly));
        }

        static JsonObject WriteObject(object obj, int depth)
        {
            var node = new JsonObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                JsonNode v = Write(f.GetValue(obj), f.FieldType, depth + 1);
                if (v != null) node[f.Name] = v;
            }
            return node;
        }

        static JsonNode Write(object value, Type type, int depth)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(double)) return JsonValue.Create((double)value);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (typeof(Object).IsAssignableFrom(type)) return new JsonObject { ["instanceID"] = (value as Object)?.GetInstanceID() ?? 0 };
            if (depth > MaxDepth) return null;
            Type e = ElementType(type);
            if (e != null)
            {
                var array = new JsonArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) array.Add(Write(item, e, depth + 1));
                return array;
            }
            return WriteObject(value ?? Activator.CreateInstance(type, true), depth);
        }

        static void ReadObject(JsonObject node, object obj)
        {
            if (node == null) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (node.TryGetPropertyValue(f.Name, out JsonNode v) && v != null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj)));
        }

        static object Read(JsonNode node, Type type, object current)
        {
            if (type == typeof(string)) return node.GetValue<JsonElement>().ToString();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64());
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<JsonElement>().GetDouble(), type);
            Type e = ElementType(type);
            if (e != null)
            {
                var items = ((JsonArray)node).Select(n => n == null || typeof(Object).IsAssignableFrom(e) ? null : Read(n, e, null)).ToList();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object obj = current ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            ReadObject(node as JsonObject, obj);
            return obj;
        }
    }
}
