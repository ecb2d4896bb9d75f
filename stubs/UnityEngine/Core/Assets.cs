// Stand-in for UnityEngine.ScriptableObject, TextAsset and Resources: assets are plain objects; Resources.Load
// finds what the host registered under a path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public static class Resources
    {
        static Dictionary<string, Object> registered = new Dictionary<string, Object>();

        static string Key(string path) => path.Replace('\\', '/');

        internal static void Reset() => registered = new Dictionary<string, Object>();

        /// <summary>Makes an object loadable under a Resources path (for the host).</summary>
        public static void Register(string path, Object obj) => registered[Key(path)] = obj;

        public static Object Load(string path) => registered.TryGetValue(Key(path), out Object o) && o ? o : null;
        public static Object Load(string path, Type systemTypeInstance) => systemTypeInstance.IsInstanceOfType(Load(path)) ? Load(path) : null;
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Live<T>().ToArray();
    }
}
