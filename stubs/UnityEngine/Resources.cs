// Stand-in for the Unity engine: loading assets by path (no art ships: each is a blank placeholder).
using System;
using System.Collections.Concurrent;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly ConcurrentDictionary<string, Object> loaded = new ConcurrentDictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // The same path and type give the same asset until it is unloaded.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null)
                return asset;
            asset = Placeholders.Make(path, systemTypeInstance);
            if (asset != null)
                loaded[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // Loads at once, before returning, while Unity loads over later frames.
            request.asset = Load(path, type);
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in loaded)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    Object removed;
                    loaded.TryRemove(pair.Key, out removed);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Leaves the cache untouched, unlike Unity, which frees unreferenced assets.
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
