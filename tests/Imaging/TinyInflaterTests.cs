/*
 * Compresses a patterned buffer with the framework's ZLibStream and checks that the TinyInflater
 * wrapper restores it two ways: in a single callback-to-callback call, and by stepping an
 * InflaterInputStreamState until it stops. Both paths share one pair of callbacks. The fill
 * callback hands out the compressed bytes in pieces of at most 16, and the ready callback copies
 * each finished output chunk into a MemoryStream. A second test checks that a state disposed twice
 * reports Failed when stepped instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using EvdaFen.IO.Compression.TinyInflater;
using Xunit;

namespace Tests.Imaging
{
    public class TinyInflaterTests
    {
        /// <summary>
        /// The ZLibStream is opened with leaveOpen true, so disposing it at the end of the using
        /// block flushes the final block without closing the MemoryStream that ToArray reads next.
        /// </summary>
        private static byte[] Deflate(byte[] data)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
                zlib.Write(data);
            return output.ToArray();
        }

        private static TinyInflaterStatus Inflate(byte[] compressed, MemoryStream output, bool stepwise)
        {
            // Small buffers so input and output each take several rounds.
            var position = 0;
            // The position variable records how far the compressed bytes have been handed over.
            // For example, with 40 compressed bytes and bytesToFill 16, the rounds give 16, 16 and
            // 8, and only the third reports no more input.
            FillInputBufferCallback fill = (IntPtr buffer, int bytesToFill, IntPtr handle, out int bytesAvailable, out bool hasMoreInput) =>
            {
                bytesAvailable = Math.Min(bytesToFill, compressed.Length - position);
                Marshal.Copy(compressed, position, buffer, bytesAvailable);
                position += bytesAvailable;
                // False only once the last compressed byte has been copied, which tells the
                // inflater that no further fill will follow.
                hasMoreInput = position < compressed.Length;
                return true;
            };
            OutputBufferReadyCallback ready = (buffer, bytesAvailable, handle) =>
            {
                var chunk = new byte[bytesAvailable];
                Marshal.Copy(buffer, chunk, 0, bytesAvailable);
                output.Write(chunk);
                return true;
            };

            // Starts as Done because the one-call path never assigns it. Only the stepwise result
            // is asserted.
            var status = TinyInflaterStatus.Done;
            if (stepwise)
            {
                using (var state = new InflaterInputStreamState(fill, 16, ready, 64, IntPtr.Zero))
                {
                    // Steps until the first status not ordered above Done in the enum.
                    while ((status = state.Step()) > TinyInflaterStatus.Done)
                    {
                    }
                }
            }
            else
                TinyInflaterWrapper.tinfl_decompress_callback_to_callback(fill, 16, ready, 64, IntPtr.Zero, false, null);
            // Keeps both delegates reachable until after the decompression above has returned, so
            // they cannot be collected while they are still passed as callbacks.
            GC.KeepAlive(fill);
            GC.KeepAlive(ready);
            return status;
        }

        [Fact]
        public void DeflatedBufferInflates()
        {
            var data = new byte[1000];
            // Gives values from 0 to 250 in a repeating but uneven pattern. For example, i = 20
            // gives 400 % 251 = 149, and i * i stays below 1,000,000, so it cannot overflow.
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * i % 251);
            var compressed = Deflate(data);

            var output = new MemoryStream();
            Inflate(compressed, output, false);
            Assert.Equal(data, output.ToArray());

            output = new MemoryStream();
            Assert.Equal(TinyInflaterStatus.Done, Inflate(compressed, output, true));
            Assert.Equal(data, output.ToArray());
        }

        [Fact]
        public void DisposedStateStepsAsFailed()
        {
            FillInputBufferCallback fill = (IntPtr buffer, int bytesToFill, IntPtr handle, out int bytesAvailable, out bool hasMoreInput) =>
            {
                bytesAvailable = 0;
                hasMoreInput = false;
                return true;
            };
            OutputBufferReadyCallback ready = (buffer, bytesAvailable, handle) => true;
            var state = new InflaterInputStreamState(fill, 16, ready, 16, IntPtr.Zero);
            state.Dispose();
            // A second Dispose must not throw.
            state.Dispose();
            Assert.Equal(TinyInflaterStatus.Failed, state.Step());
        }
    }
}
