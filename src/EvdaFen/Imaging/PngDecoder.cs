/*
 * Decodes a PNG in two phases. First it checks the signature and walks the chunks, keeping the
 * header fields, palette and transparency, and joining the image data until the end chunk. Then it
 * validates the header, inflates the joined data, and restores each row with the native defilter
 * against the previous row. Finally it spreads every pixel into RGB24 or RGBA32, writing rows
 * bottom first. The whole stream must be read before any row is decoded, because the compressed
 * data may span several chunks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using EvdaFen.IO.Compression.TinyInflater;
using UnityEngine;

namespace EvdaFen.Imaging
{
    /// <summary>
    /// Reads a non-interlaced PNG of 8 bits per sample: the image data is inflated by TinyInflater
    /// and each row restored by the native defilter. Greyscale and RGB give RGB24; alpha, or a
    /// palette with a transparency chunk, gives RGBA32.
    /// </summary>
    public class PngDecoder : TextureDecoder
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private const int InflateBufferSize = 0x8000;

        public PngDecoder()
        {
        }

        public override void Decode(Stream stream, OnHeaderReady onHeaderReady = null)
        {
            var reader = new BinaryReader(stream);
            var signature = reader.ReadBytes(Signature.Length);
            for (var i = 0; i < Signature.Length; ++i)
            {
                // A short read fails the length test on the first pass.
                if (signature.Length != Signature.Length || signature[i] != Signature[i])
                    throw new InvalidDataException("Not a PNG file");
            }

            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, transparency = null;
            var compressed = new MemoryStream();
            while (true)
            {
                // The length is read as a signed int, so a length above int.MaxValue comes out
                // negative and is rejected below.
                var length = ReadBigEndianInt32(reader);
                var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var data = reader.ReadBytes(length);
                // A truncated stream throws here, and the message gives the chunk type and length.
                // A stream with no end chunk also ends up throwing, inside ReadBigEndianInt32.
                if (length < 0 || data.Length != length)
                    throw new EndOfStreamException("chunk=" + type + " length=" + length);
                // The CRC is not checked.
                reader.ReadBytes(4);

                // Width and height are big-endian at bytes 0 and 4. Bit depth, color type and
                // interlace are at bytes 8, 9 and 12. Chunk types not named here are skipped.
                if (type == "IHDR")
                {
                    SourceWidth = (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
                    SourceHeight = (data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7];
                    bitDepth = data[8];
                    colorType = data[9];
                    interlace = data[12];
                }
                else if (type == "PLTE")
                    palette = data;
                else if (type == "tRNS")
                    transparency = data;
                else if (type == "IDAT")
                    compressed.Write(data, 0, data.Length);
                else if (type == "IEND")
                    break;
            }

            // Without a header chunk both sizes stay 0, so the file is rejected here.
            if (SourceWidth <= 0 || SourceHeight <= 0)
                throw new InvalidOperationException("width=" + SourceWidth + " height=" + SourceHeight);
            if (bitDepth != 8)
                throw new NotImplementedException("bitDepth=" + bitDepth);
            if (interlace != 0)
                throw new NotImplementedException("interlace=" + interlace);

            int channels;
            // This sets the bytes per pixel at 8 bits per sample. A palette pixel is one index
            // byte.
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: throw new NotImplementedException("colorType=" + colorType);
            }
            if (colorType == 3 && palette == null)
                throw new InvalidDataException("Palette missing");

            // Alpha comes from grey with alpha, from RGBA, or from a palette accompanied by a
            // transparency chunk.
            var alpha = colorType == 4 || colorType == 6 || (colorType == 3 && transparency != null);
            TextureFormat = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            var outChannels = alpha ? 4 : 3;
            if (onHeaderReady != null)
                onHeaderReady(SourceWidth, SourceHeight, 1, alpha ? new[] { 8, 8, 8, 8 } : new[] { 8, 8, 8 });

            // The result is a stream positioned at its start, holding every row's filter byte and
            // data in sequence.
            var inflated = Inflate(compressed.ToArray());

            // Rows carry bpp leading zero bytes as left neighbours for the defilter.
            var bpp = channels;
            // The row has bpp zero bytes before the pixel data; for example, RGB at width 100
            // gives 3 + 300 = 303 bytes.
            var rowSize = bpp + SourceWidth * channels;
            var cur = new byte[rowSize];
            // prev starts as all zeros, which the filters take as the row above the first row.
            var prev = new byte[rowSize];
            var filterType = new byte[1];
            var rowStride = SourceWidth * outChannels;
            var rawData = new byte[rowStride * SourceHeight];
            for (var y = 0; y < SourceHeight; ++y)
            {
                // Each row in the inflated data is one filter-type byte followed by the row's
                // pixel bytes. They are read in that order, and the pixel bytes go after the
                // leading bytes.
                PngDefilter.FillBuffer(filterType, 0, 1, inflated);
                PngDefilter.FillBuffer(cur, bpp, rowSize - bpp, inflated);
                PngDefilter.DefilterNative(cur, prev, bpp, filterType[0], rowSize);

                // The file stores the top row first; textures take the bottom row first.
                var o = (SourceHeight - 1 - y) * rowStride;
                // i starts at bpp to skip the leading bytes.
                for (int x = 0, i = bpp; x < SourceWidth; ++x, i += channels)
                {
                    switch (colorType)
                    {
                        case 0:
                            rawData[o++] = cur[i]; rawData[o++] = cur[i]; rawData[o++] = cur[i];
                            break;
                        case 2:
                            rawData[o++] = cur[i]; rawData[o++] = cur[i + 1]; rawData[o++] = cur[i + 2];
                            break;
                        case 3:
                            var index = cur[i];
                            // Each entry is three bytes, so for a 16-entry palette (48 bytes),
                            // index 16 needs byte 50 and throws.
                            if (index * 3 + 2 >= palette.Length)
                                throw new InvalidDataException("palette index=" + index);
                            rawData[o++] = palette[index * 3]; rawData[o++] = palette[index * 3 + 1]; rawData[o++] = palette[index * 3 + 2];
                            if (alpha)
                                rawData[o++] = index < transparency.Length ? transparency[index] : (byte)255;
                            break;
                        case 4:
                            rawData[o++] = cur[i]; rawData[o++] = cur[i]; rawData[o++] = cur[i]; rawData[o++] = cur[i + 1];
                            break;
                        // After the earlier checks, only color type 6 (RGBA) reaches this branch.
                        default:
                            rawData[o++] = cur[i]; rawData[o++] = cur[i + 1]; rawData[o++] = cur[i + 2]; rawData[o++] = cur[i + 3];
                            break;
                    }
                }

                // The row just restored becomes the previous row for the next one, and its old
                // buffer is reused for the next read.
                var swap = prev;
                prev = cur;
                cur = swap;
            }

            SetRawData(rawData, SourceWidth, SourceHeight, rowStride);
        }

        private static int ReadBigEndianInt32(BinaryReader reader)
        {
            var bytes = reader.ReadBytes(4);
            if (bytes.Length != 4)
                throw new EndOfStreamException();
            // PNG stores integers big-endian.
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }

        /// <summary>
        /// Inflates the zlib stream of the joined image data chunks through the native inflater.
        /// </summary>
        private static MemoryStream Inflate(byte[] compressed)
        {
            var output = new MemoryStream();
            var position = 0;
            FillInputBufferCallback fill = (IntPtr buffer, int bytesToFill, IntPtr objectHandle, out int bytesAvailable, out bool hasMoreInput) =>
            {
                // Each call hands over what remains, up to the requested count; for example, 1000
                // bytes with 600 requested give 600 and then 400, and hasMoreInput turns false.
                bytesAvailable = Math.Min(bytesToFill, compressed.Length - position);
                Marshal.Copy(compressed, position, buffer, bytesAvailable);
                position += bytesAvailable;
                hasMoreInput = position < compressed.Length;
                return true;
            };
            var chunk = new byte[InflateBufferSize];
            // chunk is the same size as the output buffer given to the state; each block is copied
            // through chunk and appended to output.
            OutputBufferReadyCallback outputReady = (buffer, bytesAvailable, objectHandle) =>
            {
                Marshal.Copy(buffer, chunk, 0, bytesAvailable);
                output.Write(chunk, 0, bytesAvailable);
                return true;
            };

            using (var state = new InflaterInputStreamState(fill, InflateBufferSize, outputReady, InflateBufferSize, IntPtr.Zero))
            {
                TinyInflaterStatus status;
                // A status above Done means more work remains. The loop stops at Done or below,
                // and any result other than Done is a failure.
                while ((status = state.Step()) > TinyInflaterStatus.Done)
                {
                }
                if (status != TinyInflaterStatus.Done)
                    throw new InvalidDataException("Inflate failed: " + status);
            }
            // The native side holds both callbacks until the state is destroyed.
            GC.KeepAlive(fill);
            GC.KeepAlive(outputReady);

            // The stream is rewound so that row reading starts at the first byte.
            output.Position = 0;
            return output;
        }
    }
}
