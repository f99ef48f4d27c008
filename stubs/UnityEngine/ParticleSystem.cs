// Stand-in for the Unity engine: ParticleSystem, AudioSource, AudioListener and Light (settings and play state held; nothing is simulated, heard or lit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_StartTime;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float gravityModifier { get; set; }
        public int maxParticles { get; set; } = 1000;
        public uint randomSeed { get; set; }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        /// <summary>
        /// Always 0 in this stub, since no particles exist; Unity counts the live particles.
        /// </summary>
        public int particleCount { get { return 0; } }

        // A looping system plays until stopped; a one-shot one until its duration and particle lifetime have passed.
        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Paused && !loop && (Time.time - m_StartTime) * playbackSpeed >= startDelay + duration + startLifetime) m_Playing = false;
                return m_Playing && !m_Paused;
            }
        }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !isPlaying && !m_Paused; } }
        public float time { get { return m_Playing ? Mathf.Min((Time.time - m_StartTime) * playbackSpeed, duration) : 0f; } set { m_StartTime = Time.time - value / playbackSpeed; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Paused || !ps.m_Playing) ps.m_StartTime = Time.time;
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) if (ps.m_Playing) ps.m_Paused = true; }
        /// <summary>
        /// Clear, Simulate and Emit do nothing in this stub, whereas in Unity they remove, advance
        /// or add particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) if (ps.isPlaying) return true;
            return false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public bool ignoreListenerVolume { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        // Plays (silently) for the clip's length, or until stopped when looping.
        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && (clip == null || (Time.time - m_StartTime) * Mathf.Abs(pitch) >= clip.length)) m_Playing = false;
                return m_Playing;
            }
        }
        public float time { get { return m_Playing ? (Time.time - m_StartTime) * Mathf.Abs(pitch) : 0f; } set { m_StartTime = Time.time - value; } }

        public void Play() { if (clip == null) return; m_Playing = true; m_StartTime = Time.time; }
        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity, which waits that many
        /// samples at a 44.1 kHz rate.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { if (clip == null) return; m_Playing = true; m_StartTime = Time.time + delay; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; }
        /// <summary>
        /// Pause here is the same as Stop and drops the position, unlike Unity, where a paused
        /// source keeps its time.
        /// </summary>
        public void Pause() { m_Playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }
}
