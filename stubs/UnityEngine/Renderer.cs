// Stand-in for the Unity engine: renderers and mesh filters (materials and bounds are held and computed; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Renderer : Component
    {
        Material[] m_SharedMaterials = { new Material(Shader.Find("Diffuse")) { name = "Default-Material" } };
        [NonSerialized] bool m_Instanced;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// Always false here, as nothing is drawn, whereas Unity reports true while any camera sees
        /// the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Reading material/materials gives this renderer its own copies, as the engine does.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; m_Instanced = true; }
        }

        void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_SharedMaterials.Length; i++)
                if (m_SharedMaterials[i] != null)
                    m_SharedMaterials[i] = new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
            m_Instanced = true;
        }

        protected virtual Bounds localBoundsForRenderer
        {
            get
            {
                MeshFilter filter = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
            }
        }

        // World-space box around the mesh bounds under this object's transform.
        public Bounds bounds
        {
            get
            {
                if (transform == null) return localBoundsForRenderer;
                return TransformBounds(LocalToWorld(transform), localBoundsForRenderer);
            }
        }

        internal static Matrix4x4 LocalToWorld(Transform t)
        {
            Matrix4x4 local = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
            return t.parent == null ? local : LocalToWorld(t.parent) * local;
        }

        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
            var ext = new Vector3(
                Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }

        protected override Bounds localBoundsForRenderer { get { return sharedMesh != null ? sharedMesh.bounds : localBounds; } }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;

        public void SetVertexCount(int count)
        {
            while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
            if (m_Positions.Count > count) m_Positions.RemoveRange(count, m_Positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        // Reading mesh gives this filter its own copy, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
                if (!m_Instanced)
                {
                    var copy = new Mesh
                    {
                        name = m_Mesh.name + " Instance", vertices = m_Mesh.vertices, normals = m_Mesh.normals, tangents = m_Mesh.tangents,
                        uv = m_Mesh.uv, uv2 = m_Mesh.uv2, colors = m_Mesh.colors, colors32 = m_Mesh.colors32, triangles = m_Mesh.triangles,
                        bindposes = m_Mesh.bindposes, bounds = m_Mesh.bounds, subMeshCount = m_Mesh.subMeshCount
                    };
                    m_Mesh = copy;
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
