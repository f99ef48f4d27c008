// Stand-in for the Unity engine: the running application (data folders, levels, quitting).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        // The one data folder everything is written under: $LANTEFEN_DATA, or "GameData" beside
        // the running program.
        internal static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(AppContext.BaseDirectory, "GameData");
                return Path.GetFullPath(folder);
            }
        }

        static string Folder(string name)
        {
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath
        {
            get { return Folder("Persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("Cache"); }
        }

        public static string streamingAssetsPath
        {
            get { return Folder("StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return Folder("Data"); }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string bundleIdentifier
        {
            get { return "LanteFen"; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static int loadedLevel
        {
            get { return Engine.World.loadedLevel; }
        }

        // At the end of the frame every object not kept with DontDestroyOnLoad is destroyed and
        // the host's scene builder builds the level again.
        public static void LoadLevel(int index)
        {
            Engine.World.RequestLoadLevel(index);
        }

        public static void OpenURL(string url)
        {
        }

        // Takes effect at the end of the frame: OnApplicationQuit, then every object is destroyed.
        public static void Quit()
        {
            Engine.World.quitRequested = true;
        }
    }
}
