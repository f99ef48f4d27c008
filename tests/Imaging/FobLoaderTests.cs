/*
 * Builds fob files in memory block by block and checks that FobLoader reads the version, block
 * fields, a morph channel's link to its target block and the hierarchy, and throws when that link
 * names no block.
 */
using System;
using System.IO;
using EvdaFen.Fob;
using Xunit;

namespace Tests.Imaging
{
    public class FobLoaderTests
    {
        /// <summary>
        /// Each block is id, type, a uint payload length and the payload, little-endian from
        /// BinaryWriter; the payload is built first so its length is known, and it may itself hold
        /// blocks.
        /// </summary>
        internal static void Block(BinaryWriter file, ushort id, ushort type, Action<BinaryWriter> body)
        {
            var payload = new MemoryStream();
            body(new BinaryWriter(payload));
            file.Write(id);
            file.Write(type);
            file.Write((uint)payload.Length);
            file.Write(payload.ToArray());
        }

        private static void Floats(BinaryWriter writer, params float[] values)
        {
            foreach (var value in values)
                writer.Write(value);
        }

        // A version 2 file: a transform node whose child is a morph channel naming a reference
        // block, and the hierarchy joining them.
        private static MemoryStream MakeFile(string referenceName)
        {
            var stream = new MemoryStream();
            var file = new BinaryWriter(stream);
            Block(file, 0xffff, 4096, w => w.Write("fob_2"));
            // Position 1, 2, 3, rotation 0, 0, 0, 1 and scale 2, 2, 2, read back as Pos.z 3 and
            // Scale.x 2.
            Block(file, 1, 8, w => { w.Write("Root"); Floats(w, 1, 2, 3, 0, 0, 0, 1, 2, 2, 2); });
            // Block 3 holds two vectors, (1, 0, 0) and (0, 1, 0): the morph target the channel
            // below reaches by name.
            Block(file, 3, 11, w => { w.Write("BaseShape"); w.Write((ushort)2); Floats(w, 1, 0, 0, 0, 1, 0); });
            Block(file, 2, 9, w =>
            {
                w.Write("Smile");
                w.Write("smile");
                w.Write((byte)1);
                Block(w, 0, 30, t => { t.Write(0.5f); t.Write(referenceName); });
            });
            // Node 1 with child 2: the hierarchy joins Root and the Smile channel, leaving
            // BaseShape out.
            Block(file, 4, 2, w => { w.Write("Scene"); w.Write((ushort)1); w.Write((ushort)1); w.Write((ushort)2); w.Write((ushort)0); });
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void FileLoadsIntoLinkedBlocks()
        {
            var loader = new FobLoader("test.fob");
            loader.Load(MakeFile("BaseShape"));

            Assert.Equal(2, loader.Version);
            Assert.Equal(5, loader.BlockList.Count);
            var root = Assert.IsType<TransformObjectBlock>(loader.Blocks[1]);
            Assert.Equal("Root", root.m_resourceName);
            Assert.Equal(3f, root.Pos.z);
            Assert.Equal(2f, root.Scale.x);
            var channel = Assert.IsType<MorphChannelBlock>(loader.Blocks[2]);
            Assert.Equal("smile", channel.channelName);
            Assert.Equal(0.5f, channel.targetPercentageArray[0]);
            Assert.Equal(2, channel.targetArray[0].Length);
            Assert.Equal(1f, channel.targetArray[0][1].y);
            Assert.Equal(1, loader.Hierarchy.rootNode.resID);
            Assert.Equal(2, loader.Hierarchy.rootNode.children[0].resID);
        }

        [Fact]
        public void MissingMorphReferenceFails()
        {
            // Frown names no block, so linking the channel fails.
            Assert.Throws<MissingLinkReferenceException>(() => new FobLoader("test.fob").Load(MakeFile("Frown")));
        }
    }
}
