// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode. The host feeds it through the public Set* calls
// (nothing is pressed by default). A press or release set between frames is seen as GetXDown/GetXUp during the
// next frame that asks.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public enum KeyCode
    {
        P = 112
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        class Key
        {
            public bool held, pendingDown, pendingUp, down, up;
            public int frame = -1;
        }

        static Dictionary<string, Key> keys = new Dictionary<string, Key>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        // Host side: the current touches, a virtual axis value, and keys, buttons ("Jump") or mouse buttons held.
        public static void SetTouches(params Touch[] current) => touches = current;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetKey(KeyCode key, bool held) => SetKey(key.ToString().ToLowerInvariant(), held);
        public static void SetMouseButton(int button, bool held) => SetKey("mouse " + button, held);

        public static void SetKey(string name, bool held)
        {
            Key k = Get(name);
            if (held && !k.held) k.pendingDown = true;
            if (!held && k.held) k.pendingUp = true;
            k.held = held;
        }

        public static void Reset()
        {
            keys.Clear();
            axes.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        static Key Get(string name)
        {
            if (!keys.TryGetValue(name, out Key k)) keys[name] = k = new Key();
            return k;
        }

        static Key Latched(string name)
        {
            Key k = Get(name);
            if (k.frame != Time.frameCount)
            {
                k.frame = Time.frameCount;
                k.down = k.pendingDown;
                k.up = k.pendingUp;
                k.pendingDown = k.pendingUp = false;
            }
            return k;
        }

        /// <summary>
        /// An axis never set gives 0 here, whereas Unity throws an ArgumentException for an axis
        /// not defined in its input settings; GetButton likewise gives false for an unknown name
        /// where Unity throws.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetButton(string buttonName) => Get(buttonName).held;
        /// <summary>
        /// An unknown key name gives false here, whereas Unity throws an ArgumentException for a
        /// key name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) => Latched(name).down;
        public static bool GetKeyUp(string name) => Latched(name).up;
        public static bool GetKeyUp(KeyCode key) => GetKeyUp(key.ToString().ToLowerInvariant());
        public static bool GetMouseButton(int button) => Get("mouse " + button).held;
        public static bool GetMouseButtonDown(int button) => Latched("mouse " + button).down;
        public static bool GetMouseButtonUp(int button) => Latched("mouse " + button).up;
    }
}
