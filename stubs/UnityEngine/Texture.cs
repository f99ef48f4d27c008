// Stand-in for the Unity engine: textures (a real pixel buffer in memory; nothing is uploaded to a GPU).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        int m_Width;
        int m_Height;
        Color32[] m_Pixels;
        byte[] m_Raw;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        /// <summary>
        /// linear is ignored here, while Unity uses it to keep the texture out of sRGB conversion.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            m_Pixels = new Color32[width * height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 255);
        }

        public override int width { get { return m_Width; } set { throw new UnityException("Can't set width of a Texture2D"); } }
        public override int height { get { return m_Height; } set { throw new UnityException("Can't set height of a Texture2D"); } }
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; m_Raw = null; }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
            m_Raw = null;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
            m_Raw = null;
        }

        public void Apply() { Apply(true, false); }
        public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
        /// <summary>
        /// An empty body here, while Unity uploads pixels to the GPU and, with
        /// makeNoLongerReadable, drops the readable copy, which this stub always keeps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) { return Resize(width, height, format, mipmapCount > 1); }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            m_Pixels = new Color32[width * height];
            m_Raw = null;
            return true;
        }

        // Raw data in the texture's own format: uncompressed formats also fill the pixel buffer, block-compressed ones are only kept.
        public void LoadRawTextureData(byte[] data)
        {
            m_Raw = (byte[])data.Clone();
            int bpp = BytesPerPixel(format);
            // Block-compressed data leaves the old pixels in place, so GetPixel no longer matches
            // the raw data, while Unity decodes such formats when pixels are read.
            if (bpp == 0) return;
            // The check covers only the top level, while Unity also requires data for every mip
            // level of a mipmapped texture.
            if (data.Length < m_Width * m_Height * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: m_Pixels[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.RGB24: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.RGBA32: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                    case TextureFormat.ARGB32: m_Pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: m_Pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    case TextureFormat.RGB565:
                        {
                            int v = data[o] | (data[o + 1] << 8);
                            m_Pixels[i] = new Color32((byte)(((v >> 11) & 31) * 255 / 31), (byte)(((v >> 5) & 63) * 255 / 63), (byte)((v & 31) * 255 / 31), 255);
                            break;
                        }
                    case TextureFormat.RGBA4444:
                    case TextureFormat.ARGB4444:
                        {
                            int v = data[o] | (data[o + 1] << 8);
                            byte n0 = (byte)(((v >> 12) & 15) * 17), n1 = (byte)(((v >> 8) & 15) * 17), n2 = (byte)(((v >> 4) & 15) * 17), n3 = (byte)((v & 15) * 17);
                            m_Pixels[i] = format == TextureFormat.RGBA4444 ? new Color32(n0, n1, n2, n3) : new Color32(n1, n2, n3, n0);
                            break;
                        }
                }
            }
        }

        public byte[] GetRawTextureData()
        {
            if (m_Raw != null) return (byte[])m_Raw.Clone();
            int bpp = BytesPerPixel(format);
            // Only the top level is written, so a mipmapped texture gives fewer bytes than Unity,
            // whose raw data holds each mip level.
            var data = new byte[m_Pixels.Length * bpp];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.RGBA32: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    case TextureFormat.RGB565:
                        {
                            int v = ((c.r * 31 / 255) << 11) | ((c.g * 63 / 255) << 5) | (c.b * 31 / 255);
                            data[o] = (byte)v; data[o + 1] = (byte)(v >> 8);
                            break;
                        }
                    case TextureFormat.RGBA4444:
                    case TextureFormat.ARGB4444:
                        {
                            int r = c.r / 17, g = c.g / 17, b = c.b / 17, a = c.a / 17;
                            int v = format == TextureFormat.RGBA4444 ? (r << 12) | (g << 8) | (b << 4) | a : (a << 12) | (r << 8) | (g << 4) | b;
                            data[o] = (byte)v; data[o + 1] = (byte)(v >> 8);
                            break;
                        }
                }
            }
            return data;
        }

        static int BytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8: return 1;
                case TextureFormat.RGB565:
                case TextureFormat.RGBA4444:
                case TextureFormat.ARGB4444: return 2;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32: return 4;
                default: return 0;
            }
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            return y * m_Width + x;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
        public bool IsCreated() { return m_Created; }
        /// <summary>
        /// Only sets a flag here, while Unity makes a GPU surface; this texture has no pixels to
        /// read back.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }

        bool m_Created;
    }
}
