// Stand-in for UnityEngine.Time, read off the stand-in player's simulated clock.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>1/60 s times timeScale; 0.02 inside FixedUpdate.</summary>
        public static float deltaTime { get { return Engine.deltaTime; } }

        public static float time { get { return Engine.time; } }

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value; }
        }

        /// <summary>Unscaled simulated seconds since the player started.</summary>
        public static float realtimeSinceStartup { get { return Engine.unscaledTime; } }
    }
}
