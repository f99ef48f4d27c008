// Stand-in for the Unity engine: physics (colliders and bodies hold their values and give their bounds; rays hit the colliders' boxes on the layers asked; nothing collides).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); } }

        protected virtual Bounds localBounds { get { return new Bounds(); } }

        // World-space box around the collider; empty when the collider or its object is off, as the engine gives it.
        public Bounds bounds
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return new Bounds();
                return Renderer.TransformBounds(Renderer.LocalToWorld(transform), localBounds);
            }
        }

        // The ray against the collider's box in its own space; the distance is along the world ray.
        // A ray that starts inside the box does not hit it, as in the engine.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            Matrix4x4 toWorld = Renderer.LocalToWorld(transform), toLocal = toWorld.inverse;
            Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin), direction = toLocal.MultiplyVector(ray.direction);
            Bounds box = localBounds;
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < box.min[i] || origin[i] > box.max[i]) return false;
                    continue;
                }
                float t1 = (box.min[i] - origin[i]) / direction[i], t2 = (box.max[i] - origin[i]) / direction[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0) return false;
            Vector3 normal = Vector3.zero;
            normal[axis] = direction[axis] > 0f ? -1f : 1f;
            hitInfo.point = ray.GetPoint(near);
            hitInfo.normal = toWorld.MultiplyVector(normal).normalized;
            hitInfo.distance = near;
            hitInfo.collider = this;
            return true;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds localBounds { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The sphere is tested as its enclosing cube, so a ray can hit its corners, unlike Unity,
        /// which tests the sphere itself.
        /// </summary>
        protected override Bounds localBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        /// <summary>
        /// A capsule is likewise tested as its enclosing box, where Unity tests the capsule shape.
        /// </summary>
        protected override Bounds localBounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        /// <summary>
        /// A mesh is hit as its bounds box, not by its triangles as in Unity.
        /// </summary>
        protected override Bounds localBounds { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); } }
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>
        /// Forces are ignored and IsSleeping always gives true, since nothing is simulated here; in
        /// Unity forces change the body's velocity.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once, unlike Unity, which moves the
        /// body in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { }
        public void WakeUp() { }
        public bool IsSleeping() { return true; }
    }

    public struct LayerMask
    {
        static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly Dictionary<string, int> s_UserLayers = new Dictionary<string, int>();

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        // Built-in layers keep their numbers; each other name the game asks for gets the next user layer (8..31),
        // standing in for the layers the project's settings define.
        public static int NameToLayer(string layerName)
        {
            // Unity gives -1 for any name its settings don't define. Here only a null or empty
            // name, or a 25th new name, gives -1.
            if (string.IsNullOrEmpty(layerName)) return -1;
            int index = System.Array.IndexOf(s_Builtin, layerName);
            if (index >= 0) return index;
            lock (s_UserLayers)
            {
                int layer;
                if (s_UserLayers.TryGetValue(layerName, out layer)) return layer;
                if (s_UserLayers.Count >= 24) return -1;
                layer = 8 + s_UserLayers.Count;
                s_UserLayers[layerName] = layer;
                return layer;
            }
        }

        public static string LayerToName(int layer)
        {
            if (layer >= 0 && layer < s_Builtin.Length) return s_Builtin[layer] ?? string.Empty;
            lock (s_UserLayers)
                foreach (var pair in s_UserLayers)
                    if (pair.Value == layer) return pair.Key;
            return string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public sealed class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, distance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
        public static bool Raycast(Ray ray) { RaycastHit hit; return Raycast(ray, out hit); }
        public static bool Raycast(Ray ray, float distance) { RaycastHit hit; return Raycast(ray, out hit, distance); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, distance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

        // The nearest hit among the colliders on the mask's layers (triggers included).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

        // Every hit on the mask's layers, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
            {
                RaycastHit hit;
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out hit, distance))
                    hits.Add(hit);
            }
            // Sorted nearest first, while Unity leaves the order of RaycastAll's hits unspecified.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>
        /// Linecast, SphereCast and OverlapSphere always report nothing in this stub, even where
        /// Raycast would hit, unlike Unity.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
    }
}
