// Stand-in for DOTween's Tween, Tweener and Sequence: a tween's timeline (delay, loops, ease), its callbacks and
// its state. The runner in DOTween.cs moves each playing top-level tween every frame; a sequence moves its own.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal TweenCallback onStart, onKill;
        public bool active { get; private set; } = true;

        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool speedBased, unscaled, autoKill = true, playing = true, completed, nested;
        private bool started;
        private float delayElapsed, elapsed;

        internal Tween(float duration, Ease ease)
        {
            this.duration = duration;
            this.ease = ease;
            DOTween.Add(this);
        }

        // Reads the start values (and turns a speed into a duration) when the tween starts.
        protected abstract void Startup();

        // Shows the tween at an eased fraction of one loop.
        protected abstract void Apply(float eased);

        internal void Tick(float dt)
        {
            if (!playing || completed) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(elapsed + dt);
        }

        // Moves to a time after the delay, applying the value and firing start and completion callbacks.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
                DOTween.Fire(onStart);
            }
            float full = duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops;
            elapsed = Math.Min(time, full);
            bool end = elapsed >= full;
            int loop = end ? loops - 1 : (int)(elapsed / duration);
            float p = end ? 1 : (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Apply(Eases.Evaluate(ease, p));
            if (!end) return;
            completed = true;
            DOTween.Fire(onComplete);
            if (autoKill && !nested) Kill(false);
        }

        internal void Complete()
        {
            if (!active || completed || loops < 0) return;
            delayElapsed = delay;
            Goto(float.PositiveInfinity);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            DOTween.Remove(this);
            Killed();
            DOTween.Fire(onKill);
        }

        protected virtual void Killed() { }

        internal void Restart()
        {
            if (!active) return;
            completed = false;
            playing = true;
            delayElapsed = elapsed = 0;
            if (started) Apply(Eases.Evaluate(ease, 0));
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration, Ease.OutQuad) { }

        public abstract Tweener ChangeEndValue(object newEndValue, bool snapStartValue);
    }

    // A tweener between two values of one type, read and written through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, float> distance;
        private T start, end;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance) : base(duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.lerp = lerp;
            this.distance = distance;
        }

        protected override void Startup()
        {
            start = getter();
            if (speedBased) duration = distance(start, end) / duration;
        }

        protected override void Apply(float eased) => setter(lerp(start, end, eased));

        public override Tweener ChangeEndValue(object newEndValue, bool snapStartValue)
        {
            end = (T)newEndValue;
            if (snapStartValue) start = getter();
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Step
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            /// <summary>
            /// A step's callback fires only once, and a nested tween that has completed is never
            /// moved again, so a looping or restarted sequence does not replay its callbacks or
            /// tweens; DOTween replays both on each loop and after a restart.
            /// </summary>
            internal bool fired;
        }

        private readonly List<Step> steps = new List<Step>();

        internal Sequence() : base(0, Ease.Linear) { }

        internal void Append(Tween t)
        {
            DOTween.Remove(t);
            t.nested = true;
            steps.Add(new Step { at = duration, tween = t });
            duration += t.duration * Math.Max(1, t.loops);
        }

        internal void AppendInterval(float interval) => duration += interval;

        internal void AppendCallback(TweenCallback callback) => steps.Add(new Step { at = duration, callback = callback });

        protected override void Startup() { }

        protected override void Apply(float eased)
        {
            float time = eased * duration;
            foreach (var s in steps)
            {
                if (time < s.at) break;
                if (s.tween != null)
                {
                    if (s.tween.active && !s.tween.completed) s.tween.Goto(time - s.at);
                }
                else if (!s.fired)
                {
                    s.fired = true;
                    DOTween.Fire(s.callback);
                }
            }
        }

        protected override void Killed()
        {
            foreach (var s in steps) s.tween?.Kill(false);
        }
    }
}
