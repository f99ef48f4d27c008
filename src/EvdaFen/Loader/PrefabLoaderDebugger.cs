/*
 * Debug-only component that copies three Inspector values into PrefabLoader's static settings on
 * Awake: the async flag, the LoadPrefabFrom source and the editor-only folder. This also happens
 * in edit mode. A non-debug player destroys it unapplied.
 */
using UnityEngine;

namespace EvdaFen.Loader
{
    [ExecuteInEditMode]
    public class PrefabLoaderDebugger : MonoBehaviour
    {
        public bool LoadAsync;

        public LoadPrefabFrom LoadPrefabFrom;

        public string EditorOnlyFolder = "Assets";

        private void Awake()
        {
            if (Application.isPlaying && !Debug.isDebugBuild)
            {
                Destroy(this);
                return;
            }

            UpdateSettings();
        }

        /// <summary>
        /// Each static setting is written only when it differs from the Inspector value.
        /// </summary>
        private void UpdateSettings()
        {
            if (PrefabLoader.LoadAsync != LoadAsync)
                PrefabLoader.LoadAsync = LoadAsync;

            if (PrefabLoader.LoadPrefabFrom != LoadPrefabFrom)
                PrefabLoader.LoadPrefabFrom = LoadPrefabFrom;

            if (PrefabLoader.EditorOnlyFolder != EditorOnlyFolder)
                PrefabLoader.EditorOnlyFolder = EditorOnlyFolder;
        }
    }
}
