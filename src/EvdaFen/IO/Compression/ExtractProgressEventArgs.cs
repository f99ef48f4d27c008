/*
 * Carries the progress counters, event type and cancel flag of the Ionic extraction event to
 * handlers in this library's own type.
 */
using System;
using Ionic.Zip;

namespace EvdaFen.IO.Compression
{
    public class ExtractProgressEventArgs : EventArgs
    {
        public ExtractProgressEventArgs()
            : base()
        {
        }

        public ZipProgressEventType EventType { get; set; }
        public int EntriesExtracted { get; set; }
        public int EntriesTotal { get; set; }
        public Boolean Cancel { get; set; }
    }
}
