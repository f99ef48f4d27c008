/*
 * Load reads a character package into memory and fills FobLoaders and DecompressedTextures from
 * its zip entries; CreateGameObject then turns each loader's hierarchy into GameObjects. Load must
 * run first, because CreateGameObject walks the FobLoaders list that Load creates. AnimationClips
 * is only set to an empty list here. Any failure while reading or building is caught, stored in
 * Error and logged, and Load returns false. In that case the collections keep whatever was read
 * before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvdaFen.Fob;
using EvdaFen.Imaging;
using EvdaFen.IO;
using EvdaFen.IO.Compression;
using UnityEngine;

namespace EvdaFen.Efa
{
    /// <summary>
    /// Loads a character package: a zip archive of FOB models and the images they use. Each FOB is
    /// read into a FobLoader and each image decoded into a texture kept by its path without the
    /// image extension. On request the models' hierarchies are built as GameObjects under
    /// EfaGameObject, named after their blocks and placed by their transforms.
    /// </summary>
    public class EfaLoader
    {
        public EfaLoader(string filePath)
        {
            FilePath = filePath;
            // The ID is the file name without directory or extension; "chars/hero.efa" gives
            // "hero".
            AssetId = Path.GetFileNameWithoutExtension(filePath);
        }

        public string FilePath { get; private set; }

        public string AssetId { get; private set; }

        public List<FobLoader> FobLoaders { get; set; }

        public List<AnimationClip> AnimationClips { get; set; }

        public Dictionary<string, Texture2D> DecompressedTextures { get; set; }

        public GameObject EfaGameObject { get; private set; }

        public Exception Error { get; private set; }

        /// <summary>
        /// Reads the package from storage. With createGameObject the models are built under parent
        /// (or at the root when parent is null). onLoaded runs only when the load succeeded.
        /// </summary>
        public bool Load(Transform parent, bool createGameObject, Action<EfaLoader> onLoaded)
        {
            // All three collections are replaced on every call, so a second Load starts from empty
            // lists and an empty dictionary.
            FobLoaders = new List<FobLoader>();
            AnimationClips = new List<AnimationClip>();
            DecompressedTextures = new Dictionary<string, Texture2D>();
            try
            {
                var request = new FileRequest();
                request.Load(FilePath);
                // FileRequest leaves Loaded false when FileRequestManager cannot find the file
                // either as a download or as a shipped file.
                if (!request.Loaded)
                    throw new FileNotFoundException("Package not found", FilePath);

                // The zip is opened from the bytes already read into memory; FilePath only serves
                // as the archive's name.
                using (IZipFile zipFile = IO.Compression.IonicAdapter.ZipFile.Read(FilePath, new MemoryStream(request.Data, false)))
                {
                    foreach (IZipEntry entry in zipFile.Entries)
                    {
                        if (entry.IsDirectory)
                            continue;
                        var data = new MemoryStream();
                        entry.Extract(data);
                        // Extract leaves the stream at its end, so it is rewound here; without
                        // this, the FOB reader and the texture decoder would see no data.
                        data.Position = 0;

                        // The lower-case comparison also matches ".FOB". Image entries are keyed
                        // by their path without the image extension, so a later entry with the
                        // same key replaces an earlier one. Entries that are neither FOB nor image
                        // are ignored.
                        if (Path.GetExtension(entry.FileName).ToLowerInvariant() == ".fob")
                        {
                            var fobLoader = new FobLoader(entry.FileName);
                            fobLoader.Load(data);
                            FobLoaders.Add(fobLoader);
                        }
                        else if (entry.FileName.HasImageExtension())
                            DecompressedTextures[entry.FileName.GetPathWithoutImageExtension()] = DecodeTexture(entry.FileName, data);
                    }
                }

                // Building runs inside the try, so a failure there also sets Error and returns
                // false.
                if (createGameObject)
                    CreateGameObject(parent);
            }
            catch (Exception e)
            {
                Error = e;
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot load " + FilePath + ": " + e.Message, e);
                return false;
            }

            // The callback runs outside the try, so an exception it throws reaches the caller and
            // is not stored in Error.
            if (onLoaded != null)
                onLoaded(this);
            return true;
        }

        private static Texture2D DecodeTexture(string fileName, Stream data)
        {
            ITextureDecoder decoder = TextureDecoder.Create(fileName);
            decoder.Decode(data);
            // The raw data must match this width, height, format and mipmap setting, or
            // LoadRawTextureData fails.
            var texture = new Texture2D(decoder.Width, decoder.Height, decoder.TextureFormat, decoder.MipMap);
            texture.name = fileName;
            texture.LoadRawTextureData(decoder.RawData);
            // Apply(false, true) uploads the texture without recomputing mipmaps and makes it no
            // longer readable on the CPU. Temporaries are cleared only after the upload.
            texture.Apply(false, true);
            decoder.ClearTemporaries();
            return texture;
        }

        /// <summary>
        /// Builds the models' hierarchies under parent from the FobLoaders already read.
        /// </summary>
        public void CreateGameObject(Transform parent)
        {
            // Each call makes a new root; a root from an earlier call is left in place.
            EfaGameObject = new GameObject(AssetId);
            EfaGameObject.transform.parent = parent;
            foreach (var fobLoader in FobLoaders)
            {
                // Loaders without a hierarchy or root node add nothing to the root.
                if (fobLoader.Hierarchy != null && fobLoader.Hierarchy.rootNode != null)
                    CreateNode(fobLoader, fobLoader.Hierarchy.rootNode, EfaGameObject.transform);
            }
        }

        private static void CreateNode(FobLoader fobLoader, HierarchyNode node, Transform parent)
        {
            // The indexer throws KeyNotFoundException when the node's resID has no block; that
            // exception becomes Error when this runs from Load.
            BlockResource block = fobLoader.Blocks[node.resID];
            var gameObject = new GameObject(block.m_resourceName);
            gameObject.transform.parent = parent;

            var transformObject = block as TransformObjectBlock;
            var visualObject = block as VisualObjectBlock;
            // Only transform and visual blocks carry a pose; any other block gets the identity
            // pose: zero position, no rotation, unit scale.
            if (transformObject != null)
                SetLocalTransform(gameObject.transform, transformObject.Pos, transformObject.Rot, transformObject.Scale);
            else if (visualObject != null)
                SetLocalTransform(gameObject.transform, visualObject.Pos, visualObject.Rot, visualObject.Scale);
            else
                SetLocalTransform(gameObject.transform, Vector3.zero, Quaternion.identity, Vector3.one);

            // Children are built depth-first under their parent, so the recursion is as deep as
            // the hierarchy.
            foreach (var child in node.children)
                CreateNode(fobLoader, child, gameObject.transform);
        }

        private static void SetLocalTransform(Transform transform, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }
    }
}
