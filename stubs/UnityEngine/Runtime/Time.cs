// Stand-in for the Unity engine (UnityEngine): Time, advanced by PlayerLoop once per frame (simulated clock).
namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue, unscaledTimeValue, delta, unscaledDelta;
        internal static int frames;
        static float scale = 1f;

        public static float deltaTime
        {
            get { return delta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float time
        {
            get { return timeValue; }
        }

        public static float unscaledTime
        {
            get { return unscaledTimeValue; }
        }

        /// <summary>Simulated: advances by the unscaled frame step, so runs are repeatable.</summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTimeValue; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance(float step)
        {
            frames++;
            unscaledDelta = step;
            unscaledTimeValue += step;
            delta = step * scale;
            timeValue += delta;
        }

        internal static void Reset()
        {
            timeValue = unscaledTimeValue = delta = unscaledDelta = 0f;
            frames = 0;
            scale = 1f;
        }
    }
}
