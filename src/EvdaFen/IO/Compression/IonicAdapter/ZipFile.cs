/*
 * Wraps an Ionic zip archive behind IZipFile and forwards name, buffer size, full extraction and
 * disposal to it. Read opens from the stream when one is given and from the file name otherwise.
 * Entries are wrapped once on first access and cached. Progress subscribers get events re-raised
 * with this library's own argument type.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

namespace EvdaFen.IO.Compression.IonicAdapter
{
    public class ZipFile : IDisposable, IZipFile
    {
        private IZipEntry[] _Entries;

        public ZipFile(Ionic.Zip.ZipFile zipFile)
        {
            ZLibZipFile = zipFile;
        }

        public event EventHandler<ExtractProgressEventArgs> ExtractProgress 
        {
            add 
            {
                // Each add registers a new lambda that copies the Ionic arguments into a fresh
                // object. A Cancel value set by a handler stays on that copy and is not written
                // back to e.
                ZLibZipFile.ExtractProgress += (object sender, Ionic.Zip.ExtractProgressEventArgs e) =>
                {
                    value(
                        sender, 
                        new ExtractProgressEventArgs { 
                            EventType = e.EventType,
                            EntriesExtracted = e.EntriesExtracted,
                            EntriesTotal = e.EntriesTotal,
                            Cancel = e.Cancel
                        }
                    );
                };
            }
            remove { }
        }

        private Ionic.Zip.ZipFile ZLibZipFile { get; set; }

        public static ZipFile Read(String fileName)
        {
            return Read(fileName, null);
        }

        public static ZipFile Read(String fileName, Stream zipStream)
        {
            if (zipStream != null)
            {
                return new ZipFile(Ionic.Zip.ZipFile.Read(zipStream));
            }
            else
            {
                return new ZipFile(Ionic.Zip.ZipFile.Read(fileName));
            }
        }

        public String Name
        {
            get
            {
                return ZLibZipFile.Name;
            }
        }

        public Int32 BufferSize
        {
            get
            {
                return ZLibZipFile.BufferSize;
            }
            set
            {
                ZLibZipFile.BufferSize = value;
            }
        }

        public ICollection<IZipEntry> Entries
        {
            get
            {
                if (_Entries == null)
                {
                    // Built from the wrapped archive's entries on first access; the same array is
                    // returned on every later call.
                    _Entries = (from x in ZLibZipFile.Entries
                                select new ZipEntry(x)).ToArray();
                }

                return _Entries;
            }
        }

        public void ExtractAll(String basePath)
        {
            // Existing files under basePath are overwritten without any prompt.
            ZLibZipFile.ExtractAll(basePath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
        }

        public void Dispose()
        {
            // Disposing the wrapper also disposes the wrapped Ionic archive, so the wrapper must
            // not be used afterwards.
            ZLibZipFile.Dispose();
        }
    }
}
