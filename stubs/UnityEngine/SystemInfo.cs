// Stand-in for the Unity engine: SystemInfo, QualitySettings, Handheld and the Android bridge (a desktop with no GPU, no JVM).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        static string s_DeviceUniqueIdentifier;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceUniqueIdentifier == null)
                {
                    // A hash of machine and user name here, so one machine gives each user a
                    // different value, unlike Unity's hardware-derived one.
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_DeviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_DeviceUniqueIdentifier;
            }
        }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return false; } }
        public static int maxTextureSize { get { return 4096; } }
    }

    public sealed class QualitySettings
    {
        static int s_Level = 5;

        /// <summary>
        /// Fixed names here, while Unity reads the levels from the project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int pixelLightCount { get; set; }
        public static float shadowDistance { get; set; }
    }

    public sealed class Handheld
    {
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Every member does nothing here and generic ones return default(T), while Unity forwards
        /// calls to a Java object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public sealed class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int DetachCurrentThread() { return 0; }
    }
}
