// Stand-in for UnityEngine.Time: simulated clock advanced by Engine.Frame in fixed frame steps.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue, unscaledValue, fixedTime, levelLoadTime;
        static float frameDelta, frameUnscaled;
        static bool inFixed;

        /// <summary>
        /// Any value is accepted here, negative ones too, whereas Unity rejects a timeScale outside
        /// its allowed range starting at zero.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float time => (float)(inFixed ? fixedTime : timeValue);
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => frameUnscaled;
        public static float unscaledTime => (float)unscaledValue;
        /// <summary>
        /// Follows the simulated unscaled clock here, not real elapsed time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledValue;
        public static float timeSinceLevelLoad => (float)(timeValue - levelLoadTime);

        internal static void Reset()
        {
            timeValue = unscaledValue = fixedTime = levelLoadTime = 0;
            frameDelta = frameUnscaled = 0f;
            frameCount = 0;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            frameUnscaled = step;
            frameDelta = step * timeScale;
            unscaledValue += step;
            timeValue += frameDelta;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedTime + fixedDeltaTime > timeValue + 1e-6) return false;
            fixedTime += fixedDeltaTime;
            inFixed = true;
            return true;
        }

        internal static void EndFixedStep() => inFixed = false;
    }
}
