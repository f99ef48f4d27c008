// Stand-in for the Unity engine: Shader and Material (named properties held in memory; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, including names of shaders that do not exist,
        /// where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
        /// <summary>
        /// Every shader reports queue 2000 here, while Unity reports the queue the shader declares.
        /// </summary>
        public int renderQueue { get { return 2000; } }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        int m_RenderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); shader = source.shader; }
        public Material(string contents)
        {
            int start = contents.IndexOf('"'), end = start < 0 ? -1 : contents.IndexOf('"', start + 1);
            shader = new Shader { name = end > start ? contents.Substring(start + 1, end - start - 1) : string.Empty };
            name = string.Empty;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; } set { m_RenderQueue = value; } }
        public int passCount { get { return 1; } }

        /// <summary>
        /// This is true only for names set on this material (offsets and scales excluded), while
        /// Unity answers from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { Vector4 v; return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        /// <summary>
        /// Nothing is bound, and every pass index is accepted and reported as done.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in mat.m_Scales) m_Scales[p.Key] = p.Value;
            m_RenderQueue = mat.m_RenderQueue;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount { get; set; } = 1;

        public void Clear() { m_Vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; bounds = new Bounds(); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        /// <summary>
        /// The submesh index is ignored here, so every submesh shares one triangle list, where
        /// Unity returns only that submesh's triangles.
        /// </summary>
        public int[] GetTriangles(int submesh) { return triangles; }
        /// <summary>
        /// The submesh index is ignored and the whole triangle list is replaced, where Unity sets
        /// only that submesh.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
    }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; } = string.Empty;
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; } = string.Empty;
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool isReadyToPlay { get { return true; } }
    }

    public sealed class Avatar : Object
    {
        /// <summary>
        /// Every avatar reports neither valid nor human in this stub, whatever it was made from.
        /// </summary>
        public bool isValid { get { return false; } }
        public bool isHuman { get { return false; } }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
