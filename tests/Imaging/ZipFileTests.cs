/*
 * Builds a one-entry zip in memory with DotNetZip and reads it back through the IonicAdapter
 * wrapper as an IZipFile. It then checks the entry's name, method and sizes, extracts it to a
 * unique temporary folder, and confirms that the wrapper forwards DotNetZip's extract progress
 * events. The finally block deletes the folder whether or not an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvdaFen.IO.Compression;
using IonicAdapter = EvdaFen.IO.Compression.IonicAdapter;
using Xunit;

namespace Tests.Imaging
{
    public class ZipFileTests
    {
        [Fact]
        public void ArchiveListsAndExtractsItsEntries()
        {
            var archive = new MemoryStream();
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("data/app.sql", Encoding.UTF8.GetBytes(new string('x', 500)));
                zip.Save(archive);
            }
            // Save leaves the stream at its end, so it is rewound before Read parses it.
            archive.Position = 0;
            // The "N" format gives 32 hex digits with no hyphens, a fresh folder name for each
            // run.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            try
            {
                var events = new List<Ionic.Zip.ZipProgressEventType>();
                using (IZipFile zipFile = IonicAdapter.ZipFile.Read(null, archive))
                {
                    zipFile.ExtractProgress += (sender, e) => events.Add(e.EventType);
                    var entry = zipFile.Entries.Single();
                    Assert.Equal("data/app.sql", entry.FileName);
                    Assert.Equal(CompressionMethod.Deflate, entry.CompressionMethod);
                    Assert.Equal(500, entry.UncompressedSize);
                    // Five hundred identical characters deflate well below their own size, which
                    // shows the entry was compressed rather than stored.
                    Assert.True(entry.CompressedSize < 500);

                    zipFile.ExtractAll(folder);
                }

                // The entry's "data/" prefix becomes a subfolder under the extraction folder.
                Assert.Equal(new string('x', 500), File.ReadAllText(Path.Combine(folder, "data", "app.sql")));
                Assert.Contains(Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractEntry, events);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
