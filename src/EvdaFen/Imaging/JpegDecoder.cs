/*
 * Decodes a JPEG by handing the native decompressor three static callbacks and a handle to this
 * decoder. Through these callbacks the native code pulls bytes from the stream, reports the header
 * and pushes each decoded row. The callbacks fill the decoder's fields, and Decode checks them
 * once the native call has returned. Any exception raised in a callback is stored and rethrown by
 * Decode. Rows are stored bottom first as RGB24 and handed to SetRawData.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using EvdaFen.Imaging.JpegTurbo;
using UnityEngine;

namespace EvdaFen.Imaging
{
    /// <summary>
    /// Decodes a JPEG through the native jpeg-turbo library into RGB24, greyscale files spread to
    /// all three channels.
    /// </summary>
    public class JpegDecoder : TextureDecoder
    {
        private const int BufferSize = 0x8000;

        // The callbacks are static and find their decoder through the handle passed along.
        private static readonly FillBufferCallback FillBufferDelegate = FillBuffer;
        /// <summary>
        /// Holding the delegates in static fields keeps them reachable for as long as native code
        /// may call them.
        /// </summary>
        private static readonly WriteScanlineCallback WriteScanlineDelegate = WriteScanline;
        private static readonly OnHeaderReadyCallback HeaderReadyDelegate = HeaderReady;

        private Stream stream;
        private byte[] readBuffer;
        private byte[] scanline;
        private byte[] rawData;
        private int samples;
        /// <summary>
        /// Counts the scanlines written. Decode compares this count with SourceHeight to detect a
        /// short image.
        /// </summary>
        private int row;
        private OnHeaderReady onHeaderReady;
        private Exception error;

        public JpegDecoder()
        {
        }

        public override void Decode(Stream stream, OnHeaderReady onHeaderReady = null)
        {
            this.stream = stream;
            this.onHeaderReady = onHeaderReady;
            readBuffer = new byte[BufferSize];
            rawData = null;
            row = 0;
            error = null;

            // The handle lets the native side carry a reference to this object as an IntPtr. The
            // finally block frees it even when Decompress throws.
            var handle = GCHandle.Alloc(this);
            try
            {
                JpegTurboWrapper.Decompress(FillBufferDelegate, BufferSize, WriteScanlineDelegate, HeaderReadyDelegate, GCHandle.ToIntPtr(handle));
            }
            finally
            {
                handle.Free();
                ClearTemporaries();
            }

            if (error != null)
                throw new InvalidDataException("JPEG decoding failed", error);
            // This fails when no header arrived, which leaves rawData null, or when the rows are
            // too few; for example, 99 rows for a height of 100 gives "rows=99 height=100".
            if (rawData == null || row != SourceHeight)
                throw new InvalidDataException(string.Format("JPEG decoding failed: rows={0} height={1}", row, SourceHeight));

            // Each RGB24 row is three bytes per pixel, so a width of 640 gives a stride of 1920.
            SetRawData(rawData, SourceWidth, SourceHeight, SourceWidth * 3);
            rawData = null;
        }

        public override void ClearTemporaries()
        {
            stream = null;
            readBuffer = null;
            scanline = null;
            onHeaderReady = null;
        }

        private static JpegDecoder FromHandle(IntPtr objectHandle)
        {
            return (JpegDecoder)GCHandle.FromIntPtr(objectHandle).Target;
        }

        // Exceptions must not cross back into native code, so each callback keeps the first one
        // for Decode to throw.
        private static void FillBuffer(IntPtr internalBuffer, ref int bytesAvailable, out IntPtr dummy, IntPtr objectHandle)
        {
            dummy = IntPtr.Zero;
            var decoder = FromHandle(objectHandle);
            try
            {
                // The read is capped by both the requested count and the buffer. Once an error is
                // set, the callback reports zero bytes.
                var read = decoder.error == null ? decoder.stream.Read(decoder.readBuffer, 0, Math.Min(bytesAvailable, decoder.readBuffer.Length)) : 0;
                Marshal.Copy(decoder.readBuffer, 0, internalBuffer, read);
                bytesAvailable = read;
            }
            catch (Exception e)
            {
                decoder.error = e;
                bytesAvailable = 0;
            }
        }

        private static void HeaderReady(int width, int height, int depth, int samples, IntPtr objectHandle)
        {
            var decoder = FromHandle(objectHandle);
            try
            {
                decoder.SourceWidth = width;
                decoder.SourceHeight = height;
                decoder.samples = samples;
                decoder.TextureFormat = TextureFormat.RGB24;
                decoder.rawData = new byte[width * height * 3];
                // The buffer holds one native row with all its samples; for example, width 10 with
                // 1 sample gives 10 bytes.
                decoder.scanline = new byte[width * samples];
                if (decoder.onHeaderReady != null)
                    decoder.onHeaderReady(width, height, depth, new[] { 8, 8, 8 });
            }
            catch (Exception e)
            {
                decoder.error = e;
            }
        }

        private static void WriteScanline(IntPtr internalBuffer, int bytesAvailable, IntPtr objectHandle)
        {
            var decoder = FromHandle(objectHandle);
            // Rows that arrive after an error, before the header, or past the height are dropped.
            if (decoder.error != null || decoder.rawData == null || decoder.row >= decoder.SourceHeight)
                return;

            var width = decoder.SourceWidth;
            Marshal.Copy(internalBuffer, decoder.scanline, 0, Math.Min(bytesAvailable, decoder.scanline.Length));
            // Scanlines arrive top row first; textures take the bottom row first.
            var o = (decoder.SourceHeight - 1 - decoder.row) * width * 3;
            if (decoder.samples == 3)
                Buffer.BlockCopy(decoder.scanline, 0, decoder.rawData, o, width * 3);
            else
            {
                for (var x = 0; x < width; ++x, o += 3)
                {
                    // Only the first sample of each pixel is used and copied to R, G and B.
                    var value = decoder.scanline[x * decoder.samples];
                    decoder.rawData[o] = value;
                    decoder.rawData[o + 1] = value;
                    decoder.rawData[o + 2] = value;
                }
            }
            ++decoder.row;
        }
    }
}
