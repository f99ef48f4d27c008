// Stand-in for Unity's Texture2D.ReadPixels/EncodeToPNG/EncodeToJPG (the screen holds nothing drawn: reads give the cleared frame; JPEG through Debian's libturbojpeg).
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Texture2DEncoding
    {
        public static void ReadPixels(this Texture2D texture, Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            // The destination block is filled with default Color values (0, 0, 0, 0, transparent
            // black) whatever was drawn. The source rect's x and y are ignored, and only its width
            // and height are used, truncated to whole pixels. No bounds check is made, unlike
            // Unity, which logs an error when the rect reaches outside the render target.
            texture.SetPixels(destX, destY, w, h, new Color[w * h]);
        }

        public static byte[] EncodeToPNG(this Texture2D texture)
        {
            int w = texture.width, h = texture.height;
            Color32[] pixels = texture.GetPixels32();
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[y * w + x];
                        z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
                    }
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, w); WriteInt(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D texture)
        {
            int w = texture.width, h = texture.height;
            Color32[] pixels = texture.GetPixels32();
            var rgb = new byte[w * h * 3];
            for (int i = 0; i < pixels.Length; i++)
            {
                rgb[i * 3] = pixels[i].r; rgb[i * 3 + 1] = pixels[i].g; rgb[i * 3 + 2] = pixels[i].b;
            }
            IntPtr handle = tjInitCompress();
            if (handle == IntPtr.Zero)
                throw new UnityException("Could not start the JPEG encoder");
            IntPtr jpeg = IntPtr.Zero;
            try
            {
                UIntPtr size = UIntPtr.Zero;
                // The texture's first row is its bottom one.
                if (tjCompress2(handle, rgb, w, 0, h, TJPF_RGB, ref jpeg, ref size, TJSAMP_420, JpegQuality, TJFLAG_BOTTOMUP) != 0)
                    throw new UnityException("Could not encode the texture as JPEG: " + Marshal.PtrToStringAnsi(tjGetErrorStr2(handle)));
                var bytes = new byte[(int)size];
                Marshal.Copy(jpeg, bytes, 0, bytes.Length);
                return bytes;
            }
            finally
            {
                if (jpeg != IntPtr.Zero)
                    tjFree(jpeg);
                tjDestroy(handle);
            }
        }

        // Unity's default quality.
        const int JpegQuality = 75;
        const int TJPF_RGB = 0;
        const int TJSAMP_420 = 2;
        const int TJFLAG_BOTTOMUP = 2;

        [DllImport("turbojpeg")]
        static extern IntPtr tjInitCompress();

        [DllImport("turbojpeg")]
        static extern int tjCompress2(IntPtr handle, byte[] srcBuf, int width, int pitch, int height, int pixelFormat,
            ref IntPtr jpegBuf, ref UIntPtr jpegSize, int jpegSubsamp, int jpegQual, int flags);

        [DllImport("turbojpeg")]
        static extern IntPtr tjGetErrorStr2(IntPtr handle);

        [DllImport("turbojpeg")]
        static extern void tjFree(IntPtr buffer);

        [DllImport("turbojpeg")]
        static extern int tjDestroy(IntPtr handle);

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }
}
