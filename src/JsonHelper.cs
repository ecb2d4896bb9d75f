/*
 * Wraps arrays, and parallel key and value arrays, in serializable holder classes so that Unity's
 * JsonUtility, which cannot take a bare array or dictionary at top level, can write and read them.
 * The JSON therefore has an Items field, or Keys and Values fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class JsonHelper{

    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }

    [Serializable]
    private class WrapperD<Tk, T>
    {
        public Tk[] Keys;
        public T[] Values;
    }

    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    public static Dictionary<Tk, T> FromJsonToDictionary<Tk, T>(string json)
    {
        WrapperD<Tk, T> wrapper = JsonUtility.FromJson<WrapperD<Tk, T>>(json);
        Dictionary<Tk, T> res = new Dictionary<Tk, T>();
        // Pairs entries by index. The loop runs over Keys, so Values must be at least as long, and
        // a repeated key makes Add throw.
        for (int i = 0; i < wrapper.Keys.Length; i++)
        {
            res.Add(wrapper.Keys[i], wrapper.Values[i]);
        }
        return res;
    }

    public static string ToJson<Tk, T>(Tk[] keys, T[] values)
    {
        WrapperD<Tk, T> wrapper = new WrapperD<Tk, T>();
        wrapper.Keys = keys;
        wrapper.Values = values;
        return JsonUtility.ToJson(wrapper);
    }
}
