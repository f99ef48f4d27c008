/*
 * Shares one loader per file name through a static table, counting one reference per GetOrCreate.
 * Load decodes the file from storage into new textures, or takes a texture from Resources when the
 * file is not in storage. It records failures in Error and logs them instead of throwing. The last
 * Unload removes the loader from the table and destroys only the textures it decoded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EvdaFen.Fob;
using EvdaFen.Imaging;
using EvdaFen.IO;
using UnityEngine;

namespace EvdaFen.Loader
{
    /// <summary>
    /// Loads an image file from storage through the decoder its extension names, one texture per
    /// surface; a file not in storage is taken from Resources under its path without the image
    /// extension. Loaders are shared by file name and counted like AssetBundleLoader.
    /// </summary>
    public class TextureLoader : ILoader
    {
        /// <summary>
        /// Keys are file names exactly as given, so names that differ in case get separate loaders.
        /// </summary>
        private static readonly Dictionary<string, TextureLoader> Loaders = new Dictionary<string, TextureLoader>();

        private readonly string key;

        private int referenceCount;

        // Only textures made here are destroyed; those from Resources are the engine's.
        private bool decoded;

        private TextureLoader(string fileName)
        {
            FileName = fileName;
            key = fileName;
            Identifier = fileName;
        }

        public static TextureLoader GetOrCreate(string fileName)
        {
            TextureLoader loader;
            if (!Loaders.TryGetValue(fileName, out loader))
            {
                loader = new TextureLoader(fileName);
                Loaders.Add(fileName, loader);
            }
            // A new loader also counts its first reference here.
            ++loader.referenceCount;
            return loader;
        }

        public string FileName { get; private set; }

        public Texture2D[] Textures { get; private set; }

        public Texture2D Texture
        {
            get { return Textures == null || Textures.Length == 0 ? null : Textures[0]; }
        }

        public string Identifier { get; set; }

        public bool Started { get; private set; }

        public float Progress { get; private set; }

        public Exception Error { get; private set; }

        public bool Unloaded { get; private set; }

        public IEnumerator Load()
        {
            Started = true;
            Unloaded = false;
            // A loader that already has textures returns at once. Load never yields otherwise, so
            // a single MoveNext runs it to the end.
            if (Textures != null)
                yield break;

            try
            {
                if (FileRequestManager.FileExists(FileName))
                {
                    Textures = Decode();
                    // The flag is set only when textures were actually made here, so UnloadAll
                    // knows to destroy them.
                    decoded = Textures != null;
                }
                else
                {
                    // Resources lookups use the path without its image extension.
                    var texture = Resources.Load(FileName.GetPathWithoutImageExtension(), typeof(Texture2D)) as Texture2D;
                    if (texture != null)
                        Textures = new Texture2D[] { texture };
                }
                // Success clears any error left by an earlier Load.
                Error = Textures == null ? new FileNotFoundException("Texture not found", FileName) : null;
            }
            catch (Exception e)
            {
                Error = e;
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot load texture " + FileName + ": " + e.Message, e);
            }
            // Progress reaches 1 even on failure; callers tell success from failure by Error.
            Progress = 1f;
        }

        private Texture2D[] Decode()
        {
            var request = new FileRequest();
            request.Load(FileName);
            if (!request.Loaded)
                return null;

            ITextureDecoder decoder = TextureDecoder.Create(FileName);
            // The stream wraps the loaded bytes read-only.
            decoder.Decode(new MemoryStream(request.Data, false));
            var textures = new Texture2D[decoder.TextureCount];
            for (int i = 0; i < textures.Length; ++i)
            {
                // Every surface shares the decoder's size and format.
                textures[i] = new Texture2D(decoder.Width, decoder.Height, decoder.TextureFormat, decoder.MipMap);
                textures[i].name = FileName;
                textures[i].LoadRawTextureData(decoder.RawDataList[i]);
                // Apply makes the texture no longer readable, so the CPU-side copy of the pixels
                // is released.
                textures[i].Apply(false, true);
            }
            // Frees the decoder's working buffers once every texture has its data.
            decoder.ClearTemporaries();
            return textures;
        }

        public void Unload()
        {
            // The test also covers extra Unload calls, which push the count below zero.
            if (--referenceCount <= 0)
                UnloadAll();
        }

        public void UnloadAll()
        {
            referenceCount = 0;
            Loaders.Remove(key);
            // Textures taken from Resources are only dropped, never destroyed.
            if (Textures != null && decoded)
            {
                foreach (var texture in Textures)
                    UnityEngine.Object.Destroy(texture);
            }
            Textures = null;
            decoded = false;
            // The loader is out of the table now, so a later GetOrCreate for the same name builds
            // a new one.
            Unloaded = true;
        }
    }
}
