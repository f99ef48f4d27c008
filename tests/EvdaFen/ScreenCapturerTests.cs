/*
 * Saves a two-colour texture as a JPEG through ScreenCapturer, decodes it with JpegDecoder and
 * checks the size and that the bottom row comes first.
 */
using System;
using System.IO;
using EvdaFen;
using EvdaFen.Imaging;
using UnityEngine;
using Xunit;

namespace Tests.EvdaFen
{
    public class ScreenCapturerTests
    {
        [Fact]
        public void SavedJpegDecodesToTheTextureBottomRowFirst()
        {
            // 16x16: the bottom half green, the top half red.
            var texture = new Texture2D(16, 16, TextureFormat.RGB24, false);
            // Indices below 128 fill the first eight rows, which SetPixels takes as the bottom of
            // the texture.
            var pixels = new Color[16 * 16];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = i < 8 * 16 ? Color.green : Color.red;
            texture.SetPixels(pixels);
            string file = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N") + ".jpg");
            try
            {
                ScreenCapturer.Save(file, texture, false);

                var decoder = new JpegDecoder();
                using (var stream = File.OpenRead(file))
                    decoder.Decode(stream);
                Assert.Equal(16, decoder.Width);
                Assert.Equal(16, decoder.Height);
                // RawData is three bytes per pixel, red first: pixel 0 must be green, and row 15,
                // starting at byte 15 * 48, must be red; the ranges allow for JPEG loss.
                Assert.InRange(decoder.RawData[1], 200, 255);
                Assert.InRange(decoder.RawData[0], 0, 60);
                Assert.InRange(decoder.RawData[15 * 48], 200, 255);
                Assert.InRange(decoder.RawData[15 * 48 + 1], 0, 60);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
