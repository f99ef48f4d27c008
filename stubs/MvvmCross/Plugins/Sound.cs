// Stand-in for the MvvmCross Sound plugin: named sounds and volumes; no audio is rendered.
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Sound
{
    public interface IMvxSound
    {
        float MusicVolume { get; set; }
        float SFXVolume { get; set; }
        float VoiceVolume { get; set; }
        void Play(string name);
        void Stop(string name);
        bool IsPlaying(string name);
        void PlayMusicPlaylist();
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.Sound.Unity
{
    /// <summary>
    /// Keeps which named sounds are playing and the category volumes; a sound plays until it is
    /// stopped, and the music playlist counts as the "music" sound.
    /// </summary>
    public class MvxUnitySound : IMvxSound
    {
        private readonly HashSet<string> _playing = new HashSet<string>();

        public MvxUnitySound()
        {
            MusicVolume = 1f;
            SFXVolume = 1f;
            VoiceVolume = 1f;
        }

        public float MusicVolume { get; set; }
        public float SFXVolume { get; set; }
        public float VoiceVolume { get; set; }

        public void Play(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            lock (_playing)
                _playing.Add(name);
        }

        public void Stop(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            lock (_playing)
                _playing.Remove(name);
        }

        public bool IsPlaying(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            lock (_playing)
                return _playing.Contains(name);
        }

        public void PlayMusicPlaylist()
        {
            Play("music");
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.RegisterSingleton<IMvxSound>(new MvxUnitySound());
        }
    }
}
