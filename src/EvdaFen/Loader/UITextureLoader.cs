using System;
using System.Collections;
using UnityEngine;

namespace EvdaFen.Loader
{
    /// <summary>
    /// Loads the texture named by FileName for the widget it sits on and hands it to
    /// TextureLoaded, and every surface to TextureListLoaded. Setting FileName starts the load;
    /// destroying the component releases the texture.
    /// </summary>
    public class UITextureLoader : MonoBehaviour
    {
        public Action<Texture2D> TextureLoaded;

        public Action<Texture2D[]> TextureListLoaded;

        private string fileName;

        private TextureLoader loader;

        public static UITextureLoader Get(GameObject gameObject)
        {
            var textureLoader = gameObject.GetComponent<UITextureLoader>();
            if (textureLoader == null)
                textureLoader = gameObject.AddComponent<UITextureLoader>();
            return textureLoader;
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                if (value == fileName && loader != null)
                    return;
                fileName = value;
                Release();
                if (!string.IsNullOrEmpty(fileName))
                {
                    loader = TextureLoader.GetOrCreate(fileName);
                    StartCoroutine(LoadTexture(loader));
                }
            }
        }

        private IEnumerator LoadTexture(TextureLoader textureLoader)
        {
            IEnumerator iter = textureLoader.Load();
            while (iter.MoveNext())
                yield return iter.Current;

            // A later FileName replaced this load.
            if (textureLoader != loader || textureLoader.Texture == null)
                yield break;

            if (TextureLoaded != null)
                TextureLoaded(textureLoader.Texture);
            if (TextureListLoaded != null)
                TextureListLoaded(textureLoader.Textures);
        }

        private void Release()
        {
            if (loader != null)
            {
                loader.Unload();
                loader = null;
            }
        }

        private void OnDestroy()
        {
            Release();
        }
    }
}
