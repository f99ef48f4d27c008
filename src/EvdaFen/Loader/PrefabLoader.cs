using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvdaFen.IO;
using UnityEngine;

namespace EvdaFen.Loader
{
    /// <summary>
    /// Loads a prefab from its asset bundle, or from Resources under its path when asked to or
    /// when the bundle is not in storage. Loaders are shared by bundle and prefab name and counted
    /// like AssetBundleLoader.
    /// </summary>
    public class PrefabLoader : ILoader
    {
        public static bool LoadAsync = true;

        public static LoadPrefabFrom LoadPrefabFrom = LoadPrefabFrom.AssetBundles;

        /// <summary>
        /// Only the editor has this folder; players load those prefabs from Resources.
        /// </summary>
        public static string EditorOnlyFolder = "Assets";

        private static readonly Dictionary<string, PrefabLoader> Loaders = new Dictionary<string, PrefabLoader>();

        private readonly string key;

        private int referenceCount;

        private AssetBundleLoader assetBundleLoader;

        private PrefabLoader(string assetBundleName, string prefabName)
        {
            AssetBundleName = assetBundleName;
            PrefabName = prefabName;
            key = assetBundleName + ":" + prefabName;
            Identifier = key;
            From = LoadPrefabFrom;
        }

        public static PrefabLoader GetOrCreate(string assetBundleName, string prefabName)
        {
            var key = assetBundleName + ":" + prefabName;
            PrefabLoader loader;
            if (!Loaders.TryGetValue(key, out loader))
            {
                loader = new PrefabLoader(assetBundleName, prefabName);
                Loaders.Add(key, loader);
            }
            ++loader.referenceCount;
            return loader;
        }

        public string AssetBundleName { get; private set; }

        /// <summary>
        /// The prefab's path under Resources; its last part names it in the bundle.
        /// </summary>
        public string PrefabName { get; private set; }

        public LoadPrefabFrom From { get; set; }

        public GameObject Prefab { get; private set; }

        public string Identifier { get; set; }

        public bool Started { get; private set; }

        public float Progress { get; private set; }

        public Exception Error { get; private set; }

        public bool Unloaded { get; private set; }

        public IEnumerator Load()
        {
            Started = true;
            Unloaded = false;
            if (Prefab != null)
                yield break;

            if (From == LoadPrefabFrom.AssetBundles && FileRequestManager.FileExists(AssetBundleLoader.GetFileName(AssetBundleName)))
            {
                if (assetBundleLoader == null)
                    assetBundleLoader = AssetBundleLoader.GetOrCreate(AssetBundleName);
                IEnumerator iter = assetBundleLoader.Load();
                while (iter.MoveNext())
                {
                    Progress = assetBundleLoader.Progress * 0.5f;
                    yield return iter.Current;
                }

                if (assetBundleLoader.AssetBundle != null)
                {
                    AssetBundleRequest request = assetBundleLoader.AssetBundle.LoadAsync(Path.GetFileName(PrefabName), typeof(GameObject));
                    // Without LoadAsync the asset is taken at once, which finishes the request.
                    if (LoadAsync)
                        yield return request;
                    Prefab = request.asset as GameObject;
                }
            }

            // Resources are loaded at once, so a caller running this without frames has the
            // prefab when it returns.
            if (Prefab == null)
                Prefab = Resources.Load(PrefabName, typeof(GameObject)) as GameObject;

            Error = Prefab == null ? new FileNotFoundException("Prefab not found", PrefabName) : null;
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
            Loaders.Remove(key);
            Prefab = null;
            if (assetBundleLoader != null)
            {
                if (unloadAllLoadedObjects)
                    assetBundleLoader.UnloadAll();
                else
                    assetBundleLoader.Unload();
                assetBundleLoader = null;
            }
            Unloaded = true;
        }
    }
}
