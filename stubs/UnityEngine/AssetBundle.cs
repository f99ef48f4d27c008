// Stand-in for the Unity engine: asset bundles (no art ships: an asset by name is a blank placeholder).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle()
        {
        }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.assetBundle = CreateFromMemoryImmediate(binary);
            request.Complete();
            return request;
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            if (binary == null)
                return null;
            // The bytes are never read, so any non-null array gives an empty bundle, and Load
            // later makes a placeholder for any name, unlike Unity, which parses the bundle data
            // and gives no asset for a name it lacks.
            AssetBundle bundle = new AssetBundle();
            bundle.name = "";
            return bundle;
        }

        Object Load(string name, Type type)
        {
            string key = type.FullName + "|" + name;
            Object asset;
            if (!loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Placeholders.Make(name, type);
                loaded[key] = asset;
            }
            return asset;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.asset = Load(name, type);
            request.Complete();
            return request;
        }

        // The bundle lists no assets of its own.
        public Object[] LoadAll()
        {
            return new Object[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                        asset.OnEngineDestroy();
                }
            }
            loaded.Clear();
        }
    }
}
