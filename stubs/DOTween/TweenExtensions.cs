// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings and callbacks, sequence
// building, and control (complete, kill, pause, play, restart) and state queries of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Usable(Tween t) => t != null && t.active;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Usable(t)) t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Usable(t))
            {
                t.loops = loops;
                // Only Yoyo changes playback in this stub, since Goto only checks for Yoyo; an
                // Incremental loop plays like Restart, while in DOTween it adds the change again
                // on each loop.
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Usable(t)) t.delay = delay;
            return t;
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (Usable(t)) t.speedBased = isSpeedBased;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (Usable(t)) t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (Usable(t)) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onKill = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (Usable(t)) t.onStart = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (Usable(s) && Usable(t)) s.Append(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Usable(s)) s.AppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Usable(s)) s.AppendCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) => t?.Complete();

        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        public static void Restart(this Tween t) => t?.Restart();

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = true;
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        // True once the tween has reached its end, also after it was then killed.
        public static bool IsComplete(this Tween t) => t != null && t.completed;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.completed;
    }
}
