/*
 * Plays sound clips by name in a Unity scene. AddToCategory stores each clip as an item tied to a
 * category, and that category's volume is read when playback starts. Play looks up the item and
 * makes a new GameObject with an AudioObject, which adds an AudioSource and starts it. Each frame
 * the AudioObject checks whether the source has stopped, and when it has, it calls its completion
 * delegate. Every static method goes through the lazily found or created Instance, so all calls
 * share the same two dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanteFen.Services
{
    /// <summary>
    /// A named group of sounds sharing one volume.
    /// </summary>
    public class AudioCategory
    {
        public AudioCategory(string name)
        {
            Name = name;
            // A new category starts at volume 1, which is full loudness for an AudioSource, until
            // a caller changes it.
            Volume = 1f;
        }

        public string Name { get; private set; }
        public float Volume { get; set; }
    }

    /// <summary>
    /// A clip added to a category under a name.
    /// </summary>
    public class AudioItem
    {
        public AudioItem(string name, AudioCategory category, AudioClip clip)
        {
            Name = name;
            Category = category;
            Clip = clip;
        }

        public string Name { get; private set; }
        public AudioCategory Category { get; private set; }
        public AudioClip Clip { get; private set; }

        public void UnloadAudioClip()
        {
            if (Clip != null)
            {
                Resources.UnloadAsset(Clip);
                // Setting Clip to null makes a second call skip the unload.
                Clip = null;
            }
        }
    }

    /// <summary>
    /// One playing sound: an object with its audio source, which tells completelyPlayedDelegate
    /// once the clip has played to its end.
    /// </summary>
    public class AudioObject : MonoBehaviour
    {
        public delegate void AudioEventDelegate(AudioObject audioObject);

        public AudioEventDelegate completelyPlayedDelegate;
        public AudioItem audioItem;

        private AudioSource source;
        private bool completed;

        internal void Play(AudioItem item)
        {
            audioItem = item;
            source = gameObject.AddComponent<AudioSource>();
            source.clip = item.Clip;
            // The volume is copied when playback starts, so a later change to the category's
            // volume does not reach a sound that is already playing.
            source.volume = item.Category.Volume;
            source.Play();
        }

        void Update()
        {
            // The completed flag makes the delegate fire only once; without it, Update would call
            // the delegate on every frame after the clip ends.
            if (!completed && !source.isPlaying)
            {
                completed = true;
                if (completelyPlayedDelegate != null)
                {
                    completelyPlayedDelegate(this);
                }
            }
        }

        public void DestroyAudioObject()
        {
            // The object is not destroyed when playback ends; this must be called, for example
            // from completelyPlayedDelegate.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Plays sounds by name. Clips are added to categories at run time; the controller is the
    /// scene's "AudioController" object, created when the scene has none.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        private static AudioController instance;

        private readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
        private readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();

        private static AudioController Instance
        {
            get
            {
                if (instance == null)
                {
                    // An object named AudioController that is already in the scene is reused,
                    // along with its controller component; if there is none, a new object is
                    // created.
                    GameObject go = GameObject.Find("AudioController") ?? new GameObject("AudioController");
                    instance = go.GetComponent<AudioController>() ?? go.AddComponent<AudioController>();
                }
                return instance;
            }
        }

        public static AudioCategory GetCategory(string name)
        {
            AudioCategory category;
            if (!Instance.categories.TryGetValue(name, out category))
            {
                // An unknown name creates a new category at volume 1 instead of failing, so
                // GetCategoryVolume never finds a category missing.
                category = new AudioCategory(name);
                Instance.categories.Add(name, category);
            }
            return category;
        }

        public static float GetCategoryVolume(string name)
        {
            return GetCategory(name).Volume;
        }

        public static void AddToCategory(AudioCategory category, AudioClip clip, string name)
        {
            // Assigning through the indexer replaces any item already stored under this name
            // instead of throwing.
            Instance.items[name] = new AudioItem(name, category, clip);
        }

        public static void RemoveAudioItem(string name)
        {
            Instance.items.Remove(name);
        }

        /// <summary>
        /// Null when no clip was added under that name.
        /// </summary>
        public static AudioObject Play(string name)
        {
            AudioItem item;
            if (!Instance.items.TryGetValue(name, out item))
            {
                Debug.LogWarning("Audio item not found: " + name);
                return null;
            }
            // Each call makes a separate object, so the same name can play several times at once.
            AudioObject audioObject = new GameObject("AudioObject " + name).AddComponent<AudioObject>();
            audioObject.Play(item);
            return audioObject;
        }
    }
}
