// Stand-in for the Unity engine (UnityEngine): Time, advanced by PlayerLoop once per frame (simulated clock).
namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue, delta;
        internal static int frames;

        public static float deltaTime
        {
            get { return delta; }
        }

        public static float time
        {
            get { return timeValue; }
        }

        /// <summary>Simulated: advances by the frame step, so runs are repeatable.</summary>
        public static float realtimeSinceStartup
        {
            get { return timeValue; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        internal static void Advance(float step)
        {
            frames++;
            delta = step;
            timeValue += step;
        }

        internal static void Reset()
        {
            timeValue = delta = 0f;
            frames = 0;
        }
    }
}
