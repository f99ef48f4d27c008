// Stand-in for the Unity engine: physics (colliders and bodies hold their values; nothing collides, raycasts find nothing).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class Rigidbody : Component
    {
    }
}
