/*
 * Answers file queries on Android by reading the application's package file directly as a zip
 * archive. The package path is fetched once through a Java bridge object and cached. The index of
 * asset files is built lazily under a lock on first use and then shared by every caller. CopyFile
 * extracts one asset entry to disk through a zip reader kept per managed thread. Each Java call is
 * wrapped in AttachCurrentThread and DetachCurrentThread, which do nothing on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ionic.Zip;

using UnityEngine;
using System.IO;

using EvdaFen.Threading;

namespace EvdaFen.IO
{
    // File utility functions in Android should use JNI or Java classes from the assets to 
    // prevent v8 related errors (Mono can't find APK signature when Application.dataPath is
    // used) 
	internal class AndroidPlatformFileUtilities : PlatformFileUtilities
	{
        /// <summary>
        /// Bridge object created in the constructor; every Java call in this class goes through it,
        /// including the static ones made with CallStatic.
        /// </summary>
        protected AndroidJavaObject Plugin
        {
            get { return _plugin; }
            set { _plugin = value; }
        }
        private AndroidJavaObject _plugin;

        /// <summary>
        /// Asset index keyed by path relative to the assets folder, with each entry's modification
        /// time as the value; null until GetJarFileNames first runs.
        /// </summary>
        private Dictionary<string, DateTime> jarFileNames;

        /// <summary>
        /// Guards the one-time build of jarFileNames so that concurrent first calls do not both
        /// fill it.
        /// </summary>
        private object JarFilesDictSync = new object();

        public AndroidPlatformFileUtilities()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // Plugin must be set here before anything calls GetApplicationSourcePath, which the
            // trace on the next line does.
            Plugin = new AndroidJavaObject("org/example/ScriptBridge/JavaClass", activity);

            EvdaFenDebugTrace.TaggedTrace(this.GetType().Name, "App source path:" + GetApplicationSourcePath());
        }

        private Dictionary<string, DateTime> GetJarFileNames()
        {
            lock (JarFilesDictSync)
            {
                // The index is built only once. If reading the archive throws, the partly filled
                // dictionary is kept and returned on later calls, with no retry.
                if (jarFileNames == null)
                {
                    jarFileNames = new Dictionary<string, DateTime>();
                    String sourceDir = GetApplicationSourcePath();
                    EvdaFenDebugTrace.TaggedTrace(this.GetType().Name, "GetJarFileNames:" + sourceDir);
                    try
                    {
                        using (ZipFile zip = new ZipFile(sourceDir))
                        {
                            foreach (ZipEntry ze in zip.Entries)
                            {
                                // Store the relative paths of CPAK/CRES files keyed by 
                                // the full path. We don't care about the original CPAK/CRES 
                                // paths. We just need to intercept access and redirect to the 
                                // files in the jar
                                // Each partial path has to be compared with the relative 
                                // path of the existing file to take care of case insensitiveness
                                // of android
                                if (!ze.IsDirectory
                                    && ze.FileName.StartsWith("assets")
                                    && !ze.FileName.StartsWith("assets/libs")
                                    && !ze.FileName.StartsWith("assets/bin")
                                   )
                                {
                                    // Example: "assets/data/a.cpak" splits into
                                    // ["assets","data","a.cpak"]. The loop skips index 0 and
                                    // builds "data/a.cpak/", and the Substring then drops the
                                    // trailing slash to give "data/a.cpak".
                                    String[] pathParts = ze.FileName.Split('/');
                                    String partialPath = String.Empty;
                                    for (int i = 1; i < pathParts.Length; i++)
                                    {
                                        partialPath += pathParts[i] + "/";
                                    }
                                    partialPath = partialPath.Substring(0, partialPath.Length - 1);

                                    // If two entries map to the same relative path, the first
                                    // one's time is kept and the duplicate is only logged.
                                    if (!jarFileNames.ContainsKey(partialPath))
                                        jarFileNames.Add(partialPath, ze.ModifiedTime);
                                    else
                                    {
                                        EvdaFenDebugTrace.TaggedError(this.GetType().Name, "Already exists:" + partialPath);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        EvdaFenDebugTrace.TaggedError(this.GetType().Name, "Exception in getting jar names:" + ex.Message, ex);
                    }
                }
            }

            // Returned outside the lock, so all callers share the same dictionary instance.
            return jarFileNames;
        }

        public override bool FileExists(string path)
        {
            // Exact lookup with the dictionary's default ordinal comparer, so the path must match
            // the relative form built above, including case.
            if (GetJarFileNames().ContainsKey(path))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cache for the package path; an empty value means it has not been fetched yet.
        /// </summary>
        private String AppSourcePath = String.Empty;

        public override String GetApplicationSourcePath()
        {
            // A null or empty answer from the bridge leaves the cache empty, so the next call asks
            // Java again.
            if (String.IsNullOrEmpty(AppSourcePath))
            {
                AttachCurrentThread();
                // The finally block detaches even when the Java call throws, which keeps every
                // attach paired with a detach.
                try
                {
                    AppSourcePath = Plugin.Call<string>("getApplicationSourceDir");
                }
                finally
                {
                    DetachCurrentThread();
                }
            }

            return AppSourcePath;
        }

        public override long GetAvailableSpaceInBytes(String path)
        {
            AttachCurrentThread();
            try
            {
                return Plugin.CallStatic<long>("getAvailableSpaceInBytes", path);
            }
            finally
            {
                DetachCurrentThread();
            }
        }

        // Dictionary for maintaining zip file objects per thread as they are not thread safe
        private Dictionary<int, ZipFile> apkThreadDictionary = new Dictionary<int, ZipFile>();

        /// <summary>
        /// Copies a file
        /// </summary>
        /// <param name="overwrite">0 = No, 1 = Yes, 2 = version (not implemented on android)</param>
        public override bool CopyFile(String src, String dest, int overwrite)
        {
            // Key for the per-thread zip reader, because one reader is not shared across threads.
            int threadID = Thread.CurrentThread.ManagedThreadId;

            try
            {
                ZipFile zip = null;
                // Each thread opens its own reader on its first copy and reuses it afterwards.
                // Readers stay in the dictionary and are not disposed here.
                lock (apkThreadDictionary)
                {
                    if (!apkThreadDictionary.ContainsKey(threadID))
                    {
                        String sourceDir = GetApplicationSourcePath();
                        zip = new ZipFile(sourceDir);
                        apkThreadDictionary.Add(threadID, zip);
                    }
                    else
                    {
                        zip = apkThreadDictionary[threadID];
                    }
                }

                // With overwrite 1 an existing file is replaced. Any other value, including 2,
                // leaves it untouched and reports success.
                if (File.Exists(dest))
                {
                    if (overwrite == 1)
                        File.Delete(dest);
                    else
                        return true; // No need to delete
                }

                // Create all required directories
                String dir = Path.GetDirectoryName(dest);
                // Creates any missing parent folders and does nothing when they already exist.
                Directory.CreateDirectory(dir);

                using (FileStream fs = new FileStream(dest, FileMode.Create))
                {
                    // src is relative to the assets folder, the same form as the FileExists keys.
                    // A failure here goes to the catch below, which removes the partly written
                    // file.
                    zip["assets/" + src].Extract(fs);
                    fs.Flush();
                    fs.Close();
                }
                // Success is judged only by whether the destination file now exists.
                return File.Exists(dest);
            }
            catch (System.Exception e)
            {
                EvdaFenDebugTrace.TaggedError(this.GetType().Name, "File copy exception:" + e.Message, e);
                // Cleanup of the partial destination; its own errors are only logged, and the
                // method still returns false.
                try
                {
                    if (File.Exists(dest))
                        File.Delete(dest);
                }
                catch (System.Exception e2)
                {
                    EvdaFenDebugTrace.TaggedError(this.GetType().Name, "2nd exception:" + e2.Message, e2);
                }
            }
            return false;
        }

        public void InstallApk(String path)
        {
            AttachCurrentThread();
            try
            {
                Plugin.CallStatic("InstallApk", path);
            }
            finally
            {
                DetachCurrentThread();
            }
        }

        public void UninstallPackage(String packageName)
        {
            AttachCurrentThread();
            try
            {
                Plugin.CallStatic("UninstallPackage", packageName);
            }
            finally
            {
                DetachCurrentThread();
            }
        }

        /// <summary>
        /// The same main-thread test is used in DetachCurrentThread, so a thread that is not
        /// attached here is never detached there.
        /// </summary>
        protected void AttachCurrentThread()
        {
            // Don't attach the main thread. Multiple attachments to the main thread results in crashes
            if (Thread.CurrentThread != UIThreadDispatcher.MainThread)
            {
                AndroidJNI.AttachCurrentThread();
            }
        }

        protected void DetachCurrentThread()
        {
            if (Thread.CurrentThread != UIThreadDispatcher.MainThread)
            {
                AndroidJNI.DetachCurrentThread();
            }
        }
    }
}
