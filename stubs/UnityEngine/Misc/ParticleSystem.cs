// Stand-in for Unity's ParticleSystem: keeps its settings; a played system emits for `duration` (or until
// Stop) and stays alive one `startLifetime` longer, on game time. Modules are views that write back to their
// system. No particles are simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        float duration = 5f;
        int maxParticles = 1000;
        MinMaxGradient mainStartColor = Color.white;
        MinMaxCurve startLifetime = 5f;
        MinMaxCurve startSize = 1f;
        Mesh shapeMesh;
        float shapeRadius = 1f;
        float radialMultiplier = 1f;
        public float emissionRate = 10f;

        bool playing;
        float startTime, emitEnd;

        public Color startColor
        {
            get => mainStartColor.color;
            set => mainStartColor = value;
        }

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public bool isEmitting => playing && Time.time < emitEnd;
        public bool isPlaying => playing && Time.time < emitEnd + startLifetime.constant;

        public void Play() => Play(true);
        public void Play(bool withChildren) => ForEach(withChildren, p => p.PlayOne());

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => ForEach(withChildren, p =>
        {
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.playing = false;
            else p.emitEnd = Math.Min(p.emitEnd, Time.time);
        });

        public bool IsAlive()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
                if (p.isPlaying) return true;
            return false;
        }

        void PlayOne()
        {
            if (isEmitting) return;
            playing = true;
            startTime = Time.time;
            emitEnd = startTime + duration;
        }

        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) action(p);
            else action(this);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            /// <summary>
            /// Only getters here, while Unity's MainModule can also set duration (on a stopped
            /// system) and maxParticles.
            /// </summary>
            public float duration => ps.duration;
            public int maxParticles => ps.maxParticles;
            public MinMaxGradient startColor { get => ps.mainStartColor; set => ps.mainStartColor = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public Mesh mesh { get => ps.shapeMesh; set => ps.shapeMesh = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public float radialMultiplier { get => ps.radialMultiplier; set => ps.radialMultiplier = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Holds only a constant, while Unity's MinMaxCurve also has a mode, min and max
            /// constants and curves; isPlaying here adds this constant to the emission end.
            /// </summary>
            public float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }
}
