// The player: the engine's frame loop (messages by reflection, coroutines, fixed steps, destruction at the end
// of the frame), the registry of live objects and the scene registry the host fills. Entry point for host/tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static List<Object> objects = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object obj, double time)> pendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        internal static int holding, buildingScene;
        internal static int fixedSteps;

        /// <summary>Simulated length of one frame in seconds (unscaled).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Every live object (GameObjects, components, assets), in creation order.</summary>
        public static IEnumerable<Object> Objects => objects.Where(o => !o.destroyed);
        public static IEnumerable<GameObject> GameObjects => Live<GameObject>();

        /// <summary>Forgets every object, coroutine, scene and time value (the scene registry is kept).</summary>
        public static void Reset()
        {
            foreach (var o in objects) o.destroyed = true;
            objects = new List<Object>();
            coroutines = new List<Coroutine>();
            pendingDestroy = new List<(Object, double)>();
            holding = buildingScene = fixedSteps = 0;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Physics.Reset();
            Input.Reset();
            PlayerPrefs.Load();
        }

        /// <summary>Registers a scene: building it creates its objects (Awake/OnEnable wait until it returns).</summary>
        public static void AddScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        internal static bool FindScene(string name, out int index, out Action build)
        {
            bool found = scenes.TryGetValue(name, out var s);
            (index, build) = s;
            return found;
        }

        internal static string SceneName(int index) => scenes.FirstOrDefault(s => s.Value.index == index).Key;

        /// <summary>Loads the scene at build index 0 at once.</summary>
        public static void LoadFirstScene() => SceneManager.LoadNow(SceneName(0), LoadSceneMode.Single);

        /// <summary>Runs frames covering the given seconds of unscaled time (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame: Start, fixed steps (FixedUpdate, physics), Update, coroutines, LateUpdate, OnGUI, end of frame.</summary>
        public static void Frame()
        {
            Time.BeginFrame(FrameStep);
            foreach (Component c in Snapshot<Component>())
                if (c.enabledCalled && !c.started && !c.destroyed)
                {
                    c.started = true;
                    Send(c, "Start", null);
                }
            while (Time.NextFixedStep())
            {
                Broadcast("FixedUpdate");
                Physics.Step();
                fixedSteps++;
                Resume(co => co.wait is WaitForFixedUpdate && co.waitStep < fixedSteps);
                Time.EndFixedStep();
            }
            Broadcast("Update");
            Resume(co => co.waitFrame < Time.frameCount && co.wait switch
            {
                WaitForSeconds _ => Time.timeValue >= co.waitUntil,
                Coroutine other => other.done,
                AsyncOperation op => op.isDone,
                WaitForEndOfFrame _ or WaitForFixedUpdate _ => false,
                _ => true
            });
            Broadcast("LateUpdate");
            // Sent once a frame here, whereas Unity can call OnGUI several times a frame, once per
            // GUI event such as layout and repaint.
            Broadcast("OnGUI");
            Resume(co => co.wait is WaitForEndOfFrame);
            foreach (var d in pendingDestroy.Where(d => d.time <= Time.timeValue).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            SceneManager.Progress();
            objects.RemoveAll(o => o.destroyed);
        }

        internal static void Register(Object o) => objects.Add(o);
        internal static IEnumerable<T> Live<T>() => objects.OfType<T>().Where(o => !(o as Object).destroyed);
        static T[] Snapshot<T>() => objects.OfType<T>().ToArray();

        internal static bool IsActive(Object o) => o is GameObject g ? g.activeInHierarchy : o is Component c ? c.go.activeInHierarchy : true;

        internal static int CurrentSceneHandle => buildingScene != 0 ? buildingScene : SceneManager.GetActiveScene().handle;

        static void Broadcast(string message)
        {
            foreach (Component c in Snapshot<Component>())
                if (c.started && c.enabledCalled && !c.destroyed) Send(c, message, null);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on one component if its type has it (an IEnumerator result runs as a coroutine).</summary>
        internal static bool Send(Component c, string message, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Sync(Component c)
        {
            if (holding > 0 || c.destroyed || c.go == null) return;
            if (c.go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake", null);
            }
            bool want = c.awoken && c.go.activeInHierarchy && !c.destroyed && (!(c is Behaviour b) || b.enabledFlag);
            if (want == c.enabledCalled) return;
            c.enabledCalled = want;
            Send(c, want ? "OnEnable" : "OnDisable", null);
        }

        internal static void Sync(GameObject g)
        {
            if (holding > 0) return;
            foreach (Component c in g.components.ToArray()) Sync(c);
            foreach (Transform child in g.transform.children.ToArray()) Sync(child.go);
        }

        internal static void StopInactiveCoroutines() => StopCoroutines(co => !co.owner.go.activeInHierarchy);

        internal static void ScheduleDestroy(Object obj, double time) => pendingDestroy.Add((obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform passed here is silently left alone, since no branch below destroys it.
            // Unity instead logs an error saying the GameObject must be destroyed.
            if (obj is Component comp && !(obj is Transform))
            {
                if (comp.enabledCalled) Send(comp, "OnDisable", null);
                if (comp.awoken) Send(comp, "OnDestroy", null);
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            }
            else if (obj is GameObject g)
            {
                var all = g.Hierarchy(true).ToList();
                foreach (Component c in all.SelectMany(x => x.components).ToList())
                    if (c.enabledCalled)
                    {
                        c.enabledCalled = false;
                        Send(c, "OnDisable", null);
                    }
                foreach (Component c in all.SelectMany(x => x.components).ToList())
                {
                    if (c.awoken) Send(c, "OnDestroy", null);
                    c.destroyed = true;
                }
                foreach (GameObject x in all) x.destroyed = true;
                g.transform.parentTr?.children.Remove(g.transform);
            }
            else if (!(obj is Transform)) obj.destroyed = true;
            StopCoroutines(co => co.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            // As Unity does, a destroyed behaviour can't be called on; a live one that is inactive only logs.
            if (owner.destroyed) throw new NullReferenceException("the behaviour '" + owner.name + "' has been destroyed");
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(which).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && ready(co)) Step(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutines(x => x == co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) StopCoroutines(x => x == co);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                co.waitStep = fixedSteps;
                if (y is WaitForSeconds w) co.waitUntil = Time.timeValue + w.seconds;
                return;
            }
        }
    }
}
