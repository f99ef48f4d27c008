/*
 * Reads a texture container header from a stream and picks a Unity compressed texture format, bits
 * per pixel and minimum data size from its pixel-format code. It then copies each mip level's
 * bytes for every surface into per-surface buffers. DecodeHeader must run first: it sets
 * SourceWidth, SourceHeight, TextureFormat and MipMap on the base class, and leaves the reader at
 * the first data byte, with every remaining byte counted as data. Decode then walks the mip
 * levels, halving the sides and advancing one shared offset. It checks that the level sizes add up
 * exactly to each surface's share of the data.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.IO;
using UnityEngine;

namespace EvdaFen.Imaging
{
    public class PvrtcDecoder : TextureDecoder
    {
        public PvrtcDecoder()
        {
        }

        public override void Decode(Stream stream, OnHeaderReady onHeaderReady = null)
        {
            var reader = new BinaryReader(stream);

            // header
            uint mipMapCount, numSurface, bitsPerPixel;
            long minimumDataSize, dataSize;
            DecodeHeader(reader, out mipMapCount, out numSurface, out bitsPerPixel, out minimumDataSize, out dataSize);

            // body
            var dataSizePerSurface = dataSize / numSurface;
            var rawDataList = new byte[numSurface][];
            SetRawDataList(rawDataList, SourceWidth, SourceHeight, 0);
            for (var i = 0; i < numSurface; ++i)
                rawDataList[i] = new byte[dataSizePerSurface];

            int width = SourceWidth, height = SourceHeight;
            var offset = 0;
            // Within one level the surfaces are read one after another at the same offset. The
            // stream must therefore hold a level for every surface before the next level starts.
            for (var mipMapLevel = 0; mipMapLevel < mipMapCount; ++mipMapLevel)
            {
                EvdaFenDebugTrace.TaggedTrace(GetType().Name, string.Format("MipMap {0}: width={1} height={2}", mipMapLevel, width, height));

                // Sides are rounded up to whole blocks (8x4 at 2bpp, 4x4 otherwise) and blocks have a
                // fixed minimum, so small mips are padded up: a 4x4 PVRTC 2bpp level gives
                // 8*4*2/8 = 8 bytes, raised to 32.
                var blockWidth = bitsPerPixel == 2 ? 8 : 4;
                // For example, a 10x6 level at 4bpp rounds to 12x8, giving 12*8*4/8 = 48 bytes,
                // which is above the PVRTC floor of 32.
                var size = Math.Max((long) ((width + blockWidth - 1) / blockWidth * blockWidth) * ((height + 3) / 4 * 4) * bitsPerPixel / 8, minimumDataSize);
                // A level that would run past the surface's share fails here, before any of its
                // bytes are read.
                if (size > dataSizePerSurface - offset)
                    throw new InvalidOperationException(string.Format("mipMap={0} size={1} processed={2} surfaceDataSize={3}", mipMapLevel, size, offset, dataSizePerSurface));
                for (var surfaceNo = 0; surfaceNo < numSurface; ++surfaceNo)
                {
                    EvdaFenDebugTrace.TaggedTrace(GetType().Name, string.Format("Read(offset={0}, size={1})", offset, size));
                    Read(stream, rawDataList[surfaceNo], offset, size);
                }

                // Halving rounds down and stops at 1, so a side of 5 goes 5, 2, 1, 1.
                width = Math.Max(width / 2, 1);
                height = Math.Max(height / 2, 1);
                offset += (int) size;
                EvdaFenDebugTrace.TaggedTrace(GetType().Name, "size={0} processed={1}", size, offset);
            }
            // Every byte of each surface's share must be used by the levels. A stream with
            // leftover bytes, or with a mip count of 0, fails here.
            if (offset != dataSizePerSurface)
                throw new InvalidOperationException(string.Format("processed={0} surfaceDataSize={1}", offset, dataSizePerSurface));
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, so this loops in chunks of at most
        /// 0x8000 bytes until size bytes are stored from offset on. A return of 0 means the stream
        /// ended early, and the exception reports how many bytes were still missing.
        /// </summary>
        private static void Read(Stream stream, byte[] rawData, int offset, long size)
        {
            while (size > 0)
            {
                var read = stream.Read(rawData, offset, Math.Min(0x8000, (int) size));
                if (read <= 0)
                    throw new EndOfStreamException("remaining=" + size);
                offset += read;
                size -= read;
            }
        }

        /// <summary>
        /// Reads the header fields in stream order and sets the base-class format, size and mipmap
        /// properties. It returns the counts and sizes that Decode needs to split the data.
        /// </summary>
        private void DecodeHeader(BinaryReader reader, out uint mipMapCount, out uint numSurface, out uint bitsPerPixel, out long minimumDataSize, out long dataSize)
        {
            // Skips the two 32-bit fields that come before the 64-bit pixel format.
            reader.BaseStream.Seek(2 * sizeof(uint), SeekOrigin.Current);
            var pixelFormat = reader.ReadUInt64();
            // Skips one 32-bit field between the pixel format and the channel type. The channel
            // type is only traced.
            reader.BaseStream.Seek(sizeof(uint), SeekOrigin.Current);
            var channelType = reader.ReadUInt32();
            // Any unlisted code throws. The minimum sizes are one block: 4x4 at 4bpp gives 4*4*4/8
            // = 8 bytes, and 4x4 at 8bpp gives 16 bytes. The PVRTC cases use 32.
            switch (pixelFormat)
            {
                case 0:
                    TextureFormat = TextureFormat.PVRTC_RGB2;
                    bitsPerPixel = 2;
                    minimumDataSize = 32;
                    break;

                case 1:
                    TextureFormat = TextureFormat.PVRTC_RGBA2;
                    bitsPerPixel = 2;
                    minimumDataSize = 32;
                    break;

                case 2:
                    TextureFormat = TextureFormat.PVRTC_RGB4;
                    bitsPerPixel = 4;
                    minimumDataSize = 32;
                    break;

                case 3:
                    TextureFormat = TextureFormat.PVRTC_RGBA4;
                    bitsPerPixel = 4;
                    minimumDataSize = 32;
                    break;

                case 6:
                    TextureFormat = TextureFormat.ETC_RGB4;
                    bitsPerPixel = 4;
                    minimumDataSize = 8;
                    break;

                case 7:
                    TextureFormat = TextureFormat.DXT1;
                    bitsPerPixel = 4;
                    minimumDataSize = 8;
                    break;

                case 11:
                    TextureFormat = TextureFormat.DXT5;
                    bitsPerPixel = 8;
                    minimumDataSize = 16;
                    break;

                case 22:
                    TextureFormat = TextureFormat.ETC2_RGB;
                    bitsPerPixel = 4;
                    minimumDataSize = 8;
                    break;

                case 23:
                    TextureFormat = TextureFormat.ETC2_RGBA8;
                    bitsPerPixel = 8;
                    minimumDataSize = 16;
                    break;

                case 24:
                    TextureFormat = TextureFormat.ETC2_RGBA1;
                    bitsPerPixel = 4;
                    minimumDataSize = 8;
                    break;

                default:
                    throw new NotImplementedException("pixelFormat=" + pixelFormat);
            }

            // Height is stored before width.
            SourceHeight = reader.ReadInt32();
            SourceWidth = reader.ReadInt32();
            if (SourceWidth <= 0 || SourceHeight <= 0)
                throw new InvalidOperationException("width=" + SourceWidth + " height=" + SourceHeight);

            // Only single-depth, single-face textures are accepted.
            uint depth = reader.ReadUInt32();
            if (depth != 1)
                throw new NotImplementedException("depth=" + depth);

            numSurface = reader.ReadUInt32();

            uint numFace = reader.ReadUInt32();
            if (numFace != 1)
                throw new NotImplementedException("numFace=" + numFace);

            // MipMap is only ever set to true here, never cleared.
            mipMapCount = reader.ReadUInt32();
            if (mipMapCount != 1)
                MipMap = true;

            // The metadata block is skipped unread.
            uint metaDataSize = reader.ReadUInt32();
            if (metaDataSize > 0)
                reader.BaseStream.Seek(metaDataSize, SeekOrigin.Current);

            // Everything from here to the end of the stream is texel data, so the stream must
            // support Length and Position.
            dataSize = reader.BaseStream.Length - reader.BaseStream.Position;
            // Zero surfaces is rejected before any division. Each surface must hold at least one
            // minimum-size block.
            if (numSurface == 0 || dataSize / numSurface < minimumDataSize)
                throw new InvalidOperationException("dataSize=" + dataSize + " numSurface=" + numSurface);
            if (dataSize % numSurface != 0)
                throw new InvalidOperationException("dataSize=" + dataSize + " numSurface=" + numSurface);

            EvdaFenDebugTrace.TaggedTrace(GetType().Name, string.Format("width={0} height={1} pixelFormat={2} channelType={3} textureFormat={4}",
                SourceWidth, SourceHeight, pixelFormat, channelType, TextureFormat));
            EvdaFenDebugTrace.TaggedTrace(GetType().Name, string.Format("mipMapCount={0} numSurface={1} bitsPerPixel={2} minimumDataSize={3} dataSize={4}",
                mipMapCount, numSurface, bitsPerPixel, minimumDataSize, dataSize));
        }
    }
}
