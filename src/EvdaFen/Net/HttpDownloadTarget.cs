/*
 * Holds a download's source and destination strings, filled through chained constructors that
 * leave omitted values null, and compares two targets by ordinal equality of both fields.
 */
using UnityEngine;
using System;
using System.Net.Sockets;

namespace EvdaFen.Net
{
    public class HttpDownloadTarget : IEquatable<HttpDownloadTarget>
    {
        public string Source;
        public string Destination;

        public HttpDownloadTarget()
            : this(null)
        {
        }

        public HttpDownloadTarget(string source)
            : this(source, null)
        {
        }

        public HttpDownloadTarget(string source, string destination)
        {
            this.Source = source;
            this.Destination = destination;
        }

        public bool Equals(HttpDownloadTarget target)
        {
            if (target == null)
                return false;

            // Two targets whose fields are both null compare equal, and a null argument returns
            // false.
            return Source == target.Source && Destination == target.Destination;
        }
    }
}
