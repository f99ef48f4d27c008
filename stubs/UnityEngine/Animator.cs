// Stand-in for the Unity engine: Mecanim and legacy animation (parameters, states and clip timing are held; no pose is computed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_FullPath;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal int m_Tag;
        internal bool m_Loop;

        public int nameHash { get { return m_FullPath; } }
        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public int tagHash { get { return m_Tag; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1, CullUpdateTransforms = 1, CullCompletely = 2 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        static readonly uint[] s_Crc = BuildCrcTable();

        // Runtime state: a copy made by Instantiate starts with its own.
        [NonSerialized] readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isHuman { get { return avatar != null && avatar.isHuman; } }
        /// <summary>
        /// Always one layer in this stub, whereas Unity counts the layers of the assigned
        /// controller.
        /// </summary>
        public int layerCount { get { return 1; } }

        // CRC-32 of the name, as the engine hashes state and parameter names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
                crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        /// <summary>
        /// The damped overload ignores dampTime and deltaTime and sets the value at once, unlike
        /// Unity, which moves the parameter toward it over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        /// <summary>
        /// A trigger is a stored bool here. Since no transitions run in this stub, it stays set
        /// until ResetTrigger. In Unity, a transition that consumes a trigger clears it.
        /// </summary>
        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
        public void ResetTrigger(int id) { SetBool(id, false); }

        public float GetLayerWeight(int layerIndex) { float w; return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1f : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        /// <summary>
        /// A fixed name in this stub, where Unity gives the controller's layer names.
        /// </summary>
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : string.Empty; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            // Only states set by Play or CrossFade are reported. Length and tag stay zero, and the
            // time never advances. Unity reports the controller's running state.
            return m_States.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
        }

        /// <summary>
        /// No transitions exist in this stub, so there is never a next state and never a
        /// transition, unlike Unity.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>
        /// A layer of -1 always means layer 0 here.
        /// </summary>
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int index = layer < 0 ? 0 : layer;
            string shortName = stateName.Contains(".") ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            string fullName = stateName.Contains(".") ? stateName : GetLayerName(index) + "." + stateName;
            m_States[index] = new AnimatorStateInfo
            {
                m_Name = StringToHash(shortName),
                m_FullPath = StringToHash(fullName),
                m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime
            };
        }

        /// <summary>
        /// Switches state at once and ignores transitionDuration, unlike Unity's blended
        /// transition.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

        /// <summary>
        /// Always null in this stub, where Unity gives the bone's transform on a humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
        public void Rebind() { m_States.Clear(); }
        /// <summary>
        /// Evaluates nothing, unlike Unity, which advances and applies the animation.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public sealed class AnimationState
    {
        float m_StartTime;
        float m_Time;
        bool m_Enabled;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip.length; } }

        public bool enabled
        {
            get
            {
                if (m_Enabled && !Loops(wrapMode) && Elapsed() >= length) m_Enabled = false;
                return m_Enabled;
            }
            set
            {
                if (value && !m_Enabled) m_StartTime = Time.time - (speed != 0f ? m_Time / speed : 0f);
                if (!value && m_Enabled) m_Time = Elapsed();
                m_Enabled = value;
            }
        }

        // Time runs with the engine clock while the state plays.
        public float time
        {
            get { return m_Enabled ? Elapsed() : m_Time; }
            set { m_Time = value; m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        float Elapsed() { return (Time.time - m_StartTime) * speed; }

        internal static bool Loops(WrapMode mode) { return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips and their names are what a copy keeps; the play states are runtime and rebuilt for it.
        readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
        readonly List<string> m_Names = new List<string>();
        [NonSerialized] List<AnimationState> m_StateList;

        List<AnimationState> m_States
        {
            get
            {
                if (m_StateList == null || m_StateList.Count != m_Clips.Count)
                {
                    m_StateList = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++)
                        m_StateList.Add(new AnimationState(m_Clips[i], m_Names[i]) { wrapMode = m_Clips[i].wrapMode != WrapMode.Default ? m_Clips[i].wrapMode : wrapMode });
                }
                return m_StateList;
            }
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States) if (s.enabled) return true;
                return false;
            }
        }

        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public int GetClipCount() { return m_States.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            List<AnimationState> states = m_States;
            m_Clips.Add(clip);
            m_Names.Add(newName);
            states.Add(new AnimationState(clip, newName) { wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }

        public void RemoveClip(string clipName) { RemoveWhere(i => m_Names[i] == clipName); }
        public void RemoveClip(AnimationClip clip) { RemoveWhere(i => m_Clips[i] == clip); }

        void RemoveWhere(Predicate<int> match)
        {
            List<AnimationState> states = m_States;
            for (int i = m_Clips.Count - 1; i >= 0; i--)
            {
                if (!match(i)) continue;
                m_Clips.RemoveAt(i);
                m_Names.RemoveAt(i);
                states.RemoveAt(i);
            }
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            AnimationState state = m_States.Find(s => s.clip == clip);
            if (state == null) { AddClip(clip, clip.name); state = m_States[m_States.Count - 1]; }
            return Play(state.name, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in m_States)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0f; }
            state.weight = 1f;
            state.time = 0f;
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// The fade length is ignored and the clip starts at once, unlike Unity's timed fade.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Blend(animation, 1f); }
        /// <summary>
        /// The weight is set at once rather than faded toward over time as in Unity.
        /// </summary>
        public void Blend(string animation, float targetWeight)
        {
            AnimationState state = this[animation];
            if (state == null) return;
            state.weight = targetWeight;
            if (!state.enabled) state.enabled = true;
        }
        /// <summary>
        /// Plays at once instead of waiting for the other clips to finish, and the queue mode is
        /// ignored. Unity queues a copy of the state.
        /// </summary>
        public AnimationState PlayQueued(string animation) { return Play(animation) ? this[animation] : null; }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation); }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public void Stop() { foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null) { state.enabled = false; state.time = 0f; }
        }

        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { AnimationState state = this[name]; if (state != null) state.time = 0f; }
        /// <summary>
        /// Applies no pose, unlike Unity, which samples the playing clips.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }
}
