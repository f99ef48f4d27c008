using System;
using System.IO;
using UnityEngine;

namespace EvdaFen.Imaging
{
    /// <summary>
    /// Holds what a decoder yields: one raw buffer per surface, rows bottom first as textures take
    /// them, with the size and format they share.
    /// </summary>
    public abstract class TextureDecoder : ITextureDecoder
    {
        protected TextureDecoder()
        {
        }

        /// <summary>
        /// Picks the decoder for a file by its image extension: .pvr, .png or .jpg.
        /// </summary>
        public static ITextureDecoder Create(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".pvr":
                    return new PvrtcDecoder();
                case ".png":
                    return new PngDecoder();
                case ".jpg":
                    return new JpegDecoder();
                default:
                    throw new NotImplementedException("fileName=" + fileName);
            }
        }

        public abstract void Decode(Stream stream, OnHeaderReady onHeaderReady = null);

        public byte[][] RawDataList { get; private set; }

        public int TextureCount
        {
            get { return RawDataList == null ? 0 : RawDataList.Length; }
        }

        public byte[] RawData
        {
            get { return TextureCount == 0 ? null : RawDataList[0]; }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int RowStride { get; private set; }

        public TextureFormat TextureFormat { get; protected set; }

        public bool MipMap { get; protected set; }

        /// <summary>
        /// The size the file declares, as read from its header.
        /// </summary>
        protected int SourceWidth { get; set; }

        protected int SourceHeight { get; set; }

        public int TargetWidth { get; set; }

        public int TargetHeight { get; set; }

        public int BufferStart { get; set; }

        public void SetRawData(byte[] rawData, int width, int height, int rowStride)
        {
            SetRawDataList(new byte[][] { rawData }, width, height, rowStride);
        }

        protected void SetRawDataList(byte[][] rawDataList, int width, int height, int rowStride)
        {
            RawDataList = rawDataList;
            Width = width;
            Height = height;
            RowStride = rowStride;
        }

        public virtual void ClearTemporaries()
        {
        }
    }
}
