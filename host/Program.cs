/*
 * Drives the game from text commands once Scenes.Start has built the scene, reading one command
 * per line from the file after --script or else from standard input. Blank lines and lines
 * starting with # are skipped, and quit stops reading. Each other line goes to Execute, which runs
 * frames, sends click or press messages to named active objects, invokes methods by reflection
 * through Call, or prints the active hierarchy or the stored prefs. A failing command prints one
 * Error line and the loop goes on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>The player: builds the boot scene, runs frames and answers typed commands, one a line.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int script = Array.IndexOf(args, "--script");
        TextReader input = script >= 0 ? new StreamReader(args[script + 1]) : Console.In;
        Scenes.Start();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // Only spaces separate words, and repeated spaces are dropped, so "run  1.5" gives
            // ["run", "1.5"].
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            // Exceptions from reflected calls arrive wrapped, so the inner message is printed when
            // there is one.
            try { Execute(words); }
            catch (Exception e) { Console.WriteLine("Error: " + (e.InnerException ?? e).Message); }
        }
        return 0;
    }

    public static void Execute(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "run":
                // Invariant culture makes "0.5" mean half a second on any locale; a missing
                // argument makes the parse throw, and Main prints the error.
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                GameObject target = GameObject.Find(arg) ?? throw new ArgumentException("no active object " + arg);
                target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
            case "press":
            case "release":
                GameObject held = GameObject.Find(arg) ?? throw new ArgumentException("no active object " + arg);
                // press sends true and release sends false as the OnPress argument.
                held.SendMessage("OnPress", words[0] == "press", SendMessageOptions.DontRequireReceiver);
                break;
            case "call":
                Call(arg, words.Skip(2).ToArray());
                break;
            case "show":
                // The roots are copied to a list before printing starts.
                foreach (GameObject g in Engine.GameObjects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                    Show(g.transform, 0);
                break;
            case "prefs":
                foreach (var kv in PlayerPrefs.All()) Console.WriteLine(kv.Key + " = " + kv.Value);
                break;
            default:
                Console.WriteLine("commands: run SECONDS | click NAME | press NAME | release NAME | call Type.Method [args] | show | prefs | quit");
                break;
        }
    }

    /// <summary>A public method of the active component of that type, or a public static method of an engine type (SceneManager.LoadScene).</summary>
    static void Call(string target, string[] args)
    {
        // The last dot splits the text, so "SceneManager.LoadScene" gives type SceneManager and
        // method LoadScene.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        // When an active component matches by short type name, its instance and static methods are
        // eligible; otherwise only static methods of a public type from Engine's assembly are.
        Component c = Engine.Objects.OfType<Component>().FirstOrDefault(x => x.GetType().Name == typeName && x.gameObject.activeInHierarchy);
        Type type = c?.GetType() ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && t.IsPublic)
            ?? throw new ArgumentException("no active " + typeName);
        // An overload fits when its required parameters are no more than the arguments and its
        // total parameters are at least as many: Load(string name, int mode = 0) with one argument
        // gives 1 ≤ 1 ≤ 2.
        foreach (MethodInfo m in type.GetMethods().Where(x => x.Name == methodName && (c != null || x.IsStatic)
            && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length))
        {
            object[] values;
            try
            {
                // Missing trailing arguments take their defaults, enums parse by name, and other
                // types go through Convert.ChangeType; a conversion that fails skips to the next
                // overload.
                values = m.GetParameters().Select((p, i) => i >= args.Length ? p.DefaultValue : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i])
                    : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException) { continue; }
            object result = m.Invoke(m.IsStatic ? null : c, values);
            if (m.ReturnType != typeof(void)) Console.WriteLine(result);
            return;
        }
        // Reached when no overload fits the argument count or none converts the given words.
        throw new ArgumentException("no method " + target + " taking " + string.Join(" ", args));
    }

    static void Show(Transform t, int depth)
    {
        string extras = "";
        foreach (Component c in t.gameObject.GetComponents<Component>())
            foreach (string member in new[] { "text", "spriteName" })
            {
                // A property is tried before a field, and only string values are shown, for
                // example Label text="Play".
                object value = c.GetType().GetProperty(member)?.GetValue(c) ?? c.GetType().GetField(member)?.GetValue(c);
                if (value is string s) extras += " " + member + "=\"" + s + "\"";
            }
        Console.WriteLine(new string(' ', depth * 2) + t.name + extras);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Show(child, depth + 1);
    }
}
