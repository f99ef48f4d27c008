/*
 * Encodes small known images by hand or with the native turbojpeg library, decodes them with the
 * JPEG, PNG and PVRTC decoders, and checks format, size and pixel bytes. The JPEG and PNG cases
 * also check that rows come out bottom row first, the reverse of file order. The JPEG test needs
 * turbojpeg loadable at run time.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using EvdaFen.Imaging;
using UnityEngine;
using Xunit;

namespace Tests.Imaging
{
    public class TextureDecoderTests
    {
        [DllImport("turbojpeg")]
        private static extern IntPtr tjInitCompress();

        [DllImport("turbojpeg")]
        private static extern int tjCompress2(IntPtr handle, byte[] srcBuf, int width, int pitch, int height, int pixelFormat,
            ref IntPtr jpegBuf, ref UIntPtr jpegSize, int jpegSubsamp, int jpegQual, int flags);

        [Fact]
        public void JpegDecodesToRgbRowsBottomFirst()
        {
            // 16x16 of four flat 8x8 blocks, top row red and blue, bottom row green and white,
            // encoded by libturbojpeg at full quality without subsampling.
            var colours = new[] { new byte[] { 255, 0, 0 }, new byte[] { 0, 0, 255 }, new byte[] { 0, 255, 0 }, new byte[] { 255, 255, 255 } };
            var image = new byte[16 * 16 * 3];
            for (int y = 0; y < 16; y++)
                for (int x = 0; x < 16; x++)
                    colours[(y / 8) * 2 + x / 8].CopyTo(image, (y * 16 + x) * 3);
            IntPtr buffer = IntPtr.Zero;
            UIntPtr size = UIntPtr.Zero;
            // Pitch 0 lets turbojpeg work out the row size, pixel format 0 is RGB and subsampling
            // 0 is 4:4:4; 0 comes back on success.
            Assert.Equal(0, tjCompress2(tjInitCompress(), image, 16, 0, 16, 0, ref buffer, ref size, 0, 100, 0));
            var jpeg = new byte[(int)size];
            Marshal.Copy(buffer, jpeg, 0, jpeg.Length);

            var decoder = new JpegDecoder();
            decoder.Decode(new MemoryStream(jpeg));

            Assert.Equal(TextureFormat.RGB24, decoder.TextureFormat);
            Assert.Equal(16, decoder.Width);
            Assert.Equal(16, decoder.Height);
            Assert.Equal(48, decoder.RowStride);
            // Offset 0 is the bottom-left pixel, green; 15 * 3 is the bottom-right, white; the
            // last pixel is the top-right, blue.
            AssertNear(colours[2], decoder.RawData, 0);
            AssertNear(colours[3], decoder.RawData, 15 * 3);
            AssertNear(colours[1], decoder.RawData, (16 * 16 - 1) * 3);
        }

        [Fact]
        public void PngRowsOfEveryFilterDecode()
        {
            // 2x5 RGBA, row y filtered with filter type y.
            var rows = new byte[5][];
            for (int y = 0; y < 5; y++)
                rows[y] = new byte[] { (byte)(10 + y * 40), 20, (byte)(250 - y * 30), 255, (byte)(7 * y), 200, 90, (byte)(100 + y) };
            var idat = new MemoryStream();
            // leaveOpen keeps idat usable after the zlib stream is disposed, which is what writes
            // its last bytes.
            using (var zlib = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < 5; y++)
                {
                    zlib.WriteByte((byte)y);
                    // Each row is preceded by its filter type byte, 0 to 4, and filtered against
                    // the row above, or zeros for the first row, at 4 bytes per pixel.
                    zlib.Write(Filter(y, rows[y], y == 0 ? new byte[8] : rows[y - 1], 4));
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Width 2 and height 5 as big-endian ints, then bit depth 8, colour type 6 for RGBA,
            // and zero compression, filter and interlace.
            WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 2, 0, 0, 0, 5, 8, 6, 0, 0, 0 });
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            png.Position = 0;

            var decoder = new PngDecoder();
            decoder.Decode(png);

            Assert.Equal(TextureFormat.RGBA32, decoder.TextureFormat);
            Assert.Equal(2, decoder.Width);
            Assert.Equal(5, decoder.Height);
            for (int y = 0; y < 5; y++)
                Assert.Equal(rows[y], decoder.RawData.AsSpan((4 - y) * 8, 8).ToArray());
        }

        [Fact]
        public void PvrtcSurfaceIsCopiedWhole()
        {
            // 8 x 8 pixels at 4 bits each is 256 bits, so 32 bytes is the whole surface.
            var data = new byte[32];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * 3);
            var pvr = new MemoryStream();
            var writer = new BinaryWriter(pvr);
            // A version 3 PVR header: identifier, flags, a 64-bit pixel format, colour space and
            // channel type, then sizes and counts, 52 bytes before the data.
            writer.Write(0x03525650u);
            writer.Write(0u);
            writer.Write(3ul);  // PVRTC 4bpp RGBA
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(8);    // height
            writer.Write(8);    // width
            writer.Write(1u);   // depth
            writer.Write(1u);   // surfaces
            writer.Write(1u);   // faces
            writer.Write(1u);   // mip maps
            writer.Write(0u);   // metadata size
            writer.Write(data);
            pvr.Position = 0;

            var decoder = new PvrtcDecoder();
            decoder.Decode(pvr);

            Assert.Equal(TextureFormat.PVRTC_RGBA4, decoder.TextureFormat);
            Assert.Equal(8, decoder.Width);
            Assert.False(decoder.MipMap);
            Assert.Equal(1, decoder.TextureCount);
            Assert.Equal(data, decoder.RawData);
        }

        /// <summary>
        /// JPEG is lossy, so each channel may differ by 3, with the range clipped to 0 to 255.
        /// </summary>
        private static void AssertNear(byte[] expected, byte[] actual, int offset)
        {
            for (int i = 0; i < expected.Length; i++)
                Assert.InRange(actual[offset + i], Math.Max(0, expected[i] - 3), Math.Min(255, expected[i] + 3));
        }

        /// <summary>
        /// Applies PNG filter types 0 to 4 (None, Sub, Up, Average, Paeth), with a the byte to the
        /// left, b the byte above and c the byte above-left, each 0 off the row's start; on ties
        /// Paeth prefers a, then b. The byte cast wraps modulo 256 as PNG requires: in row 1, Sub,
        /// byte 4 is 7 - 50 = -43, written as 213.
        /// </summary>
        private static byte[] Filter(int type, byte[] row, byte[] prev, int bpp)
        {
            var output = new byte[row.Length];
            for (int x = 0; x < row.Length; x++)
            {
                int a = x >= bpp ? row[x - bpp] : 0, b = prev[x], c = x >= bpp ? prev[x - bpp] : 0;
                int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                int predictor = type == 0 ? 0 : type == 1 ? a : type == 2 ? b : type == 3 ? (a + b) / 2
                    : pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                output[x] = (byte)(row[x] - predictor);
            }
            return output;
        }

        // The decoder does not check CRCs, so they are left zero.
        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            // The chunk length is big-endian, then come the type, the data and a zero CRC.
            stream.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            stream.Write(Encoding.ASCII.GetBytes(type));
            stream.Write(data);
            stream.Write(new byte[4]);
        }
    }
}
