/*
 * Abstract base for texture objects that report a size, decompress, and return uncompressed pixels
 * as a Color array. Dispose() and the finalizer both go through Dispose(bool), which calls the
 * subclass's Destroy and then sets a flag so later calls return at once. Dispose() also suppresses
 * finalization.
 */
using UnityEngine;
using System;

namespace EvdaFen.Fob
{
    /// <summary>
    /// A base class for the low level texture objects in FOB.
    /// </summary>
    public abstract class TextureData : IDisposable
    {
        public abstract int   Width  { get; protected set; }
        public abstract int   Height { get; protected set; }

        public abstract void    Decompress();
        public abstract bool    HasUncompressedData { get; }
        public abstract Color[] GetUncompressedData();
        public abstract void    Destroy();

        #region IDisposable handling

        private bool disposed;
        protected TextureData()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
            }

            // Destroy runs on both paths, including from the finalizer, where disposing is false.
            this.Destroy();

            this.disposed = true;
        }

        ~TextureData()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
