/*
 * Reverses PNG scanline filters in place. FillBuffer reads exactly len bytes from a stream into a
 * buffer. Defilter, or DefilterNative through a native routine, rebuilds one row from its filtered
 * bytes and the previous rebuilt row, which share the same indexing. The first bpp bytes of cur
 * are never changed and act as left neighbours for the byte at bpp.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace EvdaFen.Imaging
{
    public static class PngDefilter
    {
        public static void FillBuffer(byte[] buf, int off, int len, Stream stream)
        {
            // One byte is read with ReadByte, where -1 means end of stream.
            if (len == 1)
            {
                int data = stream.ReadByte();
                if (data == -1) throw new EndOfStreamException();
                buf[off] = (byte)data;
            }
            else
            {
                int n = 0;
                do
                {
                    int remaining = len - n;
                    // Using Length and Position needs a seekable stream; this fails before reading
                    // if fewer bytes remain than are still needed.
                    int available = (int)(stream.Length - stream.Position);
                    if (available < remaining) throw new EndOfStreamException();
                    int read = stream.Read(buf, off + n, remaining);
                    if (read == 0) throw new EndOfStreamException();
                    n += read;
                } while (n < len);
            }
        }

        public static void DefilterNative(byte[] cur, byte[] prev, int bpp, int filterType, int rowSize)
        {
            // Both arrays are pinned so the native routine gets fixed addresses, and the finally
            // block frees them even if that call throws.
            var handleCurrent = GCHandle.Alloc(cur, GCHandleType.Pinned);
            var handlePrevious = GCHandle.Alloc(prev, GCHandleType.Pinned);
            try
            {
                var ptrCurrent = handleCurrent.AddrOfPinnedObject();
                var ptrPrevious = handlePrevious.AddrOfPinnedObject();

                ImagingWrapper.PngDefilter(ptrCurrent, rowSize, ptrPrevious, bpp, filterType);
            }
            finally
            {
                handleCurrent.Free();
                handlePrevious.Free();
            }
        }

        public static void Defilter(byte[] cur, byte[] prev, int bpp, int filterType, int rowSize)
        {
            switch (filterType)
            {
                // Filter type 0 leaves the row unchanged.
                case 0: break;
                // Adds the byte bpp positions to the left, already rebuilt because x rises; byte
                // addition wraps modulo 256.
                case 1: for (int x = bpp, r = 0; x < rowSize; x++, r++) cur[x] += cur[r]; break;
                case 2: for (int x = bpp; x < rowSize; x++) cur[x] += prev[x]; break;
                case 3:
                    {
                        int x = bpp, r = 0, byte_Length = rowSize;
                        for (; x < byte_Length; x++, r++)
                            cur[x] += (byte)(((255 & cur[r]) + (255 & prev[x])) / 2);
                        break;
                    }
                case 4:
                    {
                        int x = bpp, r = 0, byte_Length = rowSize;
                        for (; x < byte_Length; x++, r++)
                        {
                            int byteCur = cur[r], bytePrior = prev[x], priorPrior = prev[r];
                            int FT_cur = 255 & byteCur, FT_prior = 255 & bytePrior, FT_priorPrior = 255 & priorPrior;
                            // Paeth filter: the nearest of left, up and upper-left to
                            // left+up-upleft wins, with ties going to left, then up; with 10, 20
                            // and 15, p is 15 and upper-left wins.
                            int pa_v_FT_cur = FT_cur + FT_prior - FT_priorPrior;
                            int pa_v_FT_cur_d = pa_v_FT_cur - FT_cur, pa = pa_v_FT_cur_d < 0 ? -pa_v_FT_cur_d : pa_v_FT_cur_d;
                            int pa_v_FT_prior_d = pa_v_FT_cur - FT_prior, pb = pa_v_FT_prior_d < 0 ? -pa_v_FT_prior_d : pa_v_FT_prior_d;
                            int pa_v_FT_priorPrior_d = pa_v_FT_cur - FT_priorPrior, pc = pa_v_FT_priorPrior_d < 0 ? -pa_v_FT_priorPrior_d : pa_v_FT_priorPrior_d;
                            int pr = pa <= pb && pa <= pc ? FT_cur : pb <= pc ? FT_prior : FT_priorPrior;
                            cur[x] += (byte)pr;
                        }
                        break;
                    }
                default: throw new Exception("Unrecognized filter type " + filterType);
            }
        }
    }
}
