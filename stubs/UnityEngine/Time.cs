// Stand-in for the Unity engine: the frame clock (advanced by Engine.Frame by a fixed step).
namespace UnityEngine
{
    public static class Time
    {
        // Scaled seconds since the start; inside FixedUpdate, the fixed-step time.
        public static float time
        {
            get
            {
                World w = Engine.World;
                return (float)(w.inFixedUpdate ? w.fixedTime : w.time);
            }
        }

        public static float deltaTime
        {
            get
            {
                World w = Engine.World;
                return w.inFixedUpdate ? w.fixedDeltaTime : w.deltaTime;
            }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.World.fixedDeltaTime; }
            set { Engine.World.fixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return Engine.World.timeScale; }
            set { Engine.World.timeScale = value; }
        }

        public static int frameCount
        {
            get { return Engine.World.frameCount; }
        }
    }
}
