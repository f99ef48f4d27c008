using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvdaFen.IO;
using UnityEngine;

namespace EvdaFen.Loader
{
    /// <summary>
    /// Loads one asset bundle file from storage. Loaders are shared by bundle name and counted:
    /// each GetOrCreate is matched by one Unload, and the last Unload frees the bundle.
    /// </summary>
    public class AssetBundleLoader : ILoader
    {
        /// <summary>
        /// When true the bundle is created over frames; otherwise at once.
        /// </summary>
        public static bool LoadAsync = true;

        private static readonly Dictionary<string, AssetBundleLoader> Loaders = new Dictionary<string, AssetBundleLoader>();

        private int referenceCount;

        private AssetBundleLoader(string assetBundleName)
        {
            AssetBundleName = assetBundleName;
            Identifier = assetBundleName;
        }

        public static AssetBundleLoader GetOrCreate(string assetBundleName)
        {
            AssetBundleLoader loader;
            if (!Loaders.TryGetValue(assetBundleName, out loader))
            {
                loader = new AssetBundleLoader(assetBundleName);
                Loaders.Add(assetBundleName, loader);
            }
            ++loader.referenceCount;
            return loader;
        }

        /// <summary>
        /// The bundle's file name in storage, e.g. "Structure.Hut" becomes "Structure.Hut.ggl.assetbundle".
        /// </summary>
        public static string GetFileName(string assetBundleName)
        {
            BuildPlatform.Platform platform = BuildPlatform.GetCurrentPlatform(true);
            // Amazon builds share the Google Play bundles.
            if (platform == BuildPlatform.Platform.amz)
                platform = BuildPlatform.Platform.ggl;
            return string.Format("{0}.{1}.assetbundle", assetBundleName, platform);
        }

        public string AssetBundleName { get; private set; }

        public string Identifier { get; set; }

        public bool Started { get; private set; }

        public float Progress { get; private set; }

        public Exception Error { get; private set; }

        public bool Unloaded { get; private set; }

        public AssetBundle AssetBundle { get; private set; }

        public IEnumerator Load()
        {
            // A shared loader that has begun waits for the first load to finish.
            if (Started)
            {
                while (AssetBundle == null && Error == null)
                    yield return null;
                yield break;
            }
            Started = true;

            var fileName = GetFileName(AssetBundleName);
            var request = new FileRequest();
            request.Load(fileName);
            if (!request.Loaded)
            {
                Error = new FileNotFoundException("Asset bundle not found", fileName);
                yield break;
            }
            Progress = 0.5f;

            if (LoadAsync)
            {
                AssetBundleCreateRequest createRequest = AssetBundle.CreateFromMemory(request.Data);
                yield return createRequest;
                AssetBundle = createRequest.assetBundle;
            }
            else
            {
                AssetBundle = AssetBundle.CreateFromMemoryImmediate(request.Data);
            }

            if (AssetBundle == null)
                Error = new InvalidDataException("Asset bundle could not be read: " + fileName);
            Progress = 1f;
        }

        public void Unload()
        {
            if (--referenceCount <= 0)
                Release(false);
        }

        public void UnloadAll()
        {
            Release(true);
        }

        private void Release(bool unloadAllLoadedObjects)
        {
            referenceCount = 0;
            Loaders.Remove(AssetBundleName);
            if (AssetBundle != null)
            {
                AssetBundle.Unload(unloadAllLoadedObjects);
                AssetBundle = null;
            }
            Unloaded = true;
        }
    }
}
