/*
 * Wraps an Ionic zip entry behind IZipEntry, forwarding each property and extraction call to it.
 * The compression method is converted by its number, and extraction to a directory overwrites
 * existing files.
 */
using System;
using System.IO;

namespace EvdaFen.IO.Compression.IonicAdapter
{
    public class ZipEntry : IZipEntry
    {
        public ZipEntry(Ionic.Zip.ZipEntry zipEntry)
        {
            ZLibZipEntry = zipEntry;
        }

        private Ionic.Zip.ZipEntry ZLibZipEntry { get; set; }

        public String FileName
        {
            get
            {
                return ZLibZipEntry.FileName;
            }
        }

        public Boolean IsDirectory
        {
            get
            {
                return ZLibZipEntry.IsDirectory;
            }
        }

        public CompressionMethod CompressionMethod
        {
            get
            {
                // Both enums carry the zip format's method numbers.
                return (CompressionMethod)(int)ZLibZipEntry.CompressionMethod;
            }
        }

        public Int64 CompressedSize
        {
            get
            {
                return ZLibZipEntry.CompressedSize;
            }
        }

        public Int64 UncompressedSize
        {
            get
            {
                return ZLibZipEntry.UncompressedSize;
            }
        }

        public void Extract(String baseDirectory)
        {
            // Overwrites like ZipFile.ExtractAll.
            ZLibZipEntry.Extract(baseDirectory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
        }

        /// <summary>
        /// Writes the decompressed contents at the stream's current position and leaves the stream
        /// after them, so a caller that reads the stream back must rewind it first.
        /// </summary>
        public void Extract(Stream stream)
        {
            ZLibZipEntry.Extract(stream);
        }

        /// <summary>
        /// Gives a stream that reads the decompressed contents without writing them anywhere first.
        /// </summary>
        public Stream OpenReader()
        {
            return ZLibZipEntry.OpenReader();
        }
    }
}
