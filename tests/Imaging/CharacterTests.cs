/*
 * Writes fob files into zip packages under the streaming assets of a temp data folder, preloads
 * the character bodies, then deletes the male package so the male body can only come from the
 * preload. An item whose skin names Head is loaded onto it and must bind to that very bone, and is
 * then removed; a female with no package loads with no bones. The constructor builds details,
 * storage paths, file utilities and the file request manager in that order, each before whatever
 * takes it.
 */
using System;
using System.IO;
using EvdaFen;
using EvdaFen.Efa;
using EvdaFen.IO;
using UnityEngine;
using Xunit;

namespace Tests.Imaging
{
    /// <summary>
    /// A character built from a body package in storage, wearing an item whose skin names a bone
    /// of the body.
    /// </summary>
    public class CharacterTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "character-tests-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");

        public CharacterTests()
        {
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
            if (!ApplicationDetails.Has(ApplicationDetails.CurrentSkin))
                ApplicationDetails.Add(ApplicationDetails.CurrentSkin, new ApplicationDetails { ApplicationVersion = "1.60" });
            StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
            PlatformFileUtilities.Instantiate();
            FileRequestManager.Instantiate(StoragePath.Instance, PlatformFileUtilities.Instance);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
            Directory.Delete(folder, true);
        }

        // Version 1 transform: position then rotation, no scale.
        static void Transform(BinaryWriter w, float x, float y, float z)
        {
            // Seven floats: the position, then the rotation as 0, 0, 0, 1; no scale follows,
            // unlike the ten-float transform in FobLoaderTests.
            foreach (var f in new[] { x, y, z, 0f, 0f, 0f, 1f })
                w.Write(f);
        }

        static void Package(string fileName, string fobName, Action<BinaryWriter> blocks)
        {
            // The blocks go into memory first, then into a zip with one entry named fobName; no
            // fob_2 header block is written, unlike FobLoaderTests.MakeFile.
            var fob = new MemoryStream();
            blocks(new BinaryWriter(fob));
            var path = Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry(fobName, fob.ToArray());
                zip.Save(path);
            }
        }

        [Fact]
        public void ItemSkinIsBoundToTheBonesOfThePreloadedBody()
        {
            UnityEngine.Engine.Reset();
            // Body: Root with a Head bone 1.6 up. Item: a skin bound to Head.
            Package(Character.GetBodyPackageFileName("M"), "body.fob", w =>
            {
                FobLoaderTests.Block(w, 1, 8, b => { b.Write("Root"); Transform(b, 0, 0, 0); });
                FobLoaderTests.Block(w, 2, 8, b => { b.Write("Head"); Transform(b, 0, 1.6f, 0); });
                // A hierarchy block with the same ushorts 1, 1, 2, 0 that FobLoaderTests loads as
                // node 1 with child 2, so Head hangs under Root.
                FobLoaderTests.Block(w, 3, 2, b => { b.Write("Body"); b.Write((ushort)1); b.Write((ushort)1); b.Write((ushort)2); b.Write((ushort)0); });
            });
            Package("3DPackages/Template/template.1.efa", "hat.fob", w =>
            {
                // The hat's type 5 block names one bone, Head, with a bind transform 1.6 down.
                FobLoaderTests.Block(w, 1, 5, b => { b.Write("Hat"); Transform(b, 0, 0, 0); b.Write((ushort)1); b.Write("Head"); Transform(b, 0, -1.6f, 0); });
                FobLoaderTests.Block(w, 2, 2, b => { b.Write("Item"); b.Write((ushort)1); b.Write((ushort)0); });
            });

            // No female body is in storage: nothing is preloaded for it, and no error. The male
            // package is gone after the preload, so the body below comes from the preload.
            Character.PreloadAll(null);
            File.Delete(Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), Character.GetBodyPackageFileName("M")));

            Character loaded = null;
            var character = Character.Instantiate("M");
            character.LoadMale(false, c => loaded = c);
            // The callback ran before LoadMale returned, and was given the same instance.
            Assert.Same(character, loaded);
            Transform head = character.FindBone("Head");
            Assert.Equal(1.6f, head.position.y, 4);
            Assert.Equal(1.6f, character.FaceBounds().center.y, 4);

            EfaLoader item = character.LoadItem("3DPackages/Template/template.1.efa", null, null, false, character.Apply);
            var skin = item.EfaGameObject.GetComponentInChildren<SkinBindComponent>();
            Assert.Same(head, skin.Bones[0]);
            // m13 is the y translation of the bind pose, taken from the hat's -1.6 bind transform.
            Assert.Equal(-1.6f, skin.BindPoses[0].m13, 4);

            character.RemoveAllItems();
            UnityEngine.Engine.Frame();
            // Compared with == rather than Assert.Null, so the engine's Object equality decides
            // and not the bare reference.
            Assert.True(item.EfaGameObject == null);

            var female = Character.Instantiate("F");
            female.LoadFemale(false, c => loaded = c);
            Assert.Same(female, loaded);
            // No female package and nothing preloaded: the callback still runs, but the body has
            // no bones.
            Assert.Null(female.FindBone("Head"));
        }
    }
}
