// Stand-in for DOTween's static DOTween class and its per-frame runner: creates tweens and sequences, kills them
// by tween, target or all, and moves every playing tween each frame by scaled or unscaled time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static Runner runner;
        private static int runnerFrame;

        // The hidden object whose Update moves the tweens. An engine reset destroys or forgets it (then it stops
        // running and the frame count restarts); a new one is made, and the old tweens are dropped.
        private sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                runnerFrame = Time.frameCount;
                Step(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) =>
            EnsureRunner();

        private static void EnsureRunner()
        {
            int frame = Time.frameCount;
            if (runner != null && runnerFrame <= frame && runnerFrame >= frame - 1) return;
            tweens.Clear();
            runnerFrame = frame;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        // Runs a callback; as DOTween's safe mode does, an exception in it is logged as a warning and does not stop the tween.
        internal static void Fire(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error in a tween callback was taken care of: " + e.Message); }
        }

        private static void Step(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                try
                {
                    if (t.target is UnityEngine.Object o && o == null) t.Kill(false);
                    else t.Tick(t.unscaled ? unscaledDt : dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                    t.Kill(false);
                }
            }
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration, Lerp.Float, Lerp.FloatDistance);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            To(() => startValue, setter, endValue, duration);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new ValueTweener<int>(null, getter, setter, endValue, duration,
                (a, b, p) => (int)Math.Round(a + (b - a) * p), (a, b) => Math.Abs(b - a));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new ValueTweener<Vector3>(null, getter, setter, endValue, duration, Lerp.Vector, Vector3.Distance);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new ValueTweener<Color>(null, getter, setter, endValue, duration, Lerp.Color, Lerp.ColorDistance);

        public static void Kill(object targetOrTween, bool complete = false)
        {
            foreach (var t in tweens.ToArray())
                if (t == targetOrTween || t.target == targetOrTween) t.Kill(complete);
        }

        public static void KillAll(bool complete = false)
        {
            foreach (var t in tweens.ToArray()) t.Kill(complete);
        }
    }

    // How each value type moves from start to end at an eased fraction, and how far apart two values are (for
    // speed-based tweens).
    internal static class Lerp
    {
        internal static float Float(float a, float b, float p) => a + (b - a) * p;
        internal static float FloatDistance(float a, float b) => Math.Abs(b - a);
        internal static Vector3 Vector(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        internal static Color Color(Color a, Color b, float p) => a * (1 - p) + b * p;
        internal static float ColorDistance(Color a, Color b) =>
            (float)Math.Sqrt((a.r - b.r) * (a.r - b.r) + (a.g - b.g) * (a.g - b.g) + (a.b - b.b) * (a.b - b.b) + (a.a - b.a) * (a.a - b.a));
        internal static Quaternion Rotation(Quaternion a, Quaternion b, float p) => Quaternion.Slerp(a, b, p);
    }
}
