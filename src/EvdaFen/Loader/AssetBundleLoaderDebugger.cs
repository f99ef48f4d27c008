/*
 * Debug-only component that copies its Inspector LoadAsync flag into AssetBundleLoader's static
 * setting on Awake. In non-debug players it destroys itself instead.
 */
using UnityEngine;

namespace EvdaFen.Loader
{
    [ExecuteInEditMode]
    public class AssetBundleLoaderDebugger : MonoBehaviour
    {
        public bool LoadAsync;

        private void Awake()
        {
            if (Application.isPlaying && !Debug.isDebugBuild)
            {
                Destroy(this);
                return;
            }

            UpdateSettings();
        }

        private void UpdateSettings()
        {
            if (AssetBundleLoader.LoadAsync != LoadAsync)
                AssetBundleLoader.LoadAsync = LoadAsync;
        }
    }
}
