// Stand-in for UnityEngine.SceneManagement: scenes are built by the host through Engine.AddScene; loading one
// destroys the previous scene's objects (not DontDestroyOnLoad ones) and wakes the new ones once all are set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        static List<Scene> loaded = new List<Scene>();
        static Scene active;
        static int nextHandle;
        static List<AsyncOperation> pending = new List<AsyncOperation>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static void Reset()
        {
            loaded = new List<Scene>();
            active = new Scene { handle = 0, name = "", buildIndex = -1 };
            nextHandle = 0;
            pending = new List<AsyncOperation>();
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(Engine.SceneName(sceneBuildIndex) ?? "#" + sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.FindScene(sceneName, out _, out _))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { activate = () => LoadNow(sceneName, mode) };
            pending.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Any scene is queued for unloading here, even the only loaded one, which Unity does
            // not allow.
            var op = new AsyncOperation { activate = () => Unload(scene) };
            pending.Add(op);
            return op;
        }

        /// <summary>End of frame: loading reaches 0.9, then the first waiting operation activates if allowed.</summary>
        internal static void Progress()
        {
            foreach (AsyncOperation op in pending.ToList())
            {
                op.progress = Math.Max(op.progress, 0.9f);
                if (!op.allowSceneActivation) return;
                pending.Remove(op);
                op.activate();
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            Engine.FindScene(sceneName, out int index, out Action build);
            if (mode == LoadSceneMode.Single)
                foreach (Scene s in loaded.ToList()) Unload(s);
            var scene = new Scene { handle = ++nextHandle, name = sceneName, buildIndex = index };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active.handle == 0) active = scene;
            Engine.holding++;
            Engine.buildingScene = scene.handle;
            try { build(); }
            finally
            {
                Engine.holding--;
                Engine.buildingScene = 0;
            }
            foreach (GameObject g in Engine.Live<GameObject>().Where(g => g.transform.parent == null).ToList())
                Engine.Sync(g);
            Time.levelLoadTime = Time.timeValue;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject g in Engine.Live<GameObject>().Where(g => g.transform.parent == null && g.sceneHandle != DontDestroyHandle
                         && (g.sceneHandle == scene.handle || g.sceneHandle == 0)).ToList())
                Engine.DestroyNow(g);
            loaded.RemoveAll(s => s.handle == scene.handle);
            if (active.handle == scene.handle) active = loaded.Count > 0 ? loaded[0] : new Scene { handle = 0, name = "", buildIndex = -1 };
            sceneUnloaded?.Invoke(scene);
        }
    }
}
