// Stand-in for the Unity engine: the scene-view debug lines (nothing is drawn without an editor).
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

    }
}
