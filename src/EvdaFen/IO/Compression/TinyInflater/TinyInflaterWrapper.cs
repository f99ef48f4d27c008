/*
 * Wraps a native inflate library through P/Invoke. InflaterInputStreamState passes the input and
 * output callbacks and buffer sizes to the native create call, advances the returned state handle
 * one step per Step call, and releases it exactly once, either through Dispose or through the
 * finalizer. TinyInflaterWrapper declares the cdecl entry points: a one-shot decompress call, the
 * create, step and destroy calls that the state class makes in that order, and the library's init
 * export behind InitLibrary.
 */
using System;
using System.Runtime.InteropServices;

namespace EvdaFen.IO.Compression.TinyInflater
{
    public sealed class InflaterInputStreamState: IDisposable
    {
        private IntPtr state;
        private bool disposed = false;
        // Held for the lifetime of the native state, which keeps pointers to these delegates.
        private FillInputBufferCallback fillBufferCallback;
        private OutputBufferReadyCallback outReadyCallback;
        private LogCallback logCallbackRef;

        /// <summary>
        /// If the native create call returns IntPtr.Zero, the object is still constructed, and
        /// every Step returns Failed without calling into native code.
        /// </summary>
        public InflaterInputStreamState(FillInputBufferCallback fillBufferPointer, int in_size, OutputBufferReadyCallback outReadyPointer, int out_size, IntPtr object_handle, bool rawStream=false, LogCallback logCallback=null)
        {
            this.fillBufferCallback = fillBufferPointer;
            this.outReadyCallback = outReadyPointer;
            this.logCallbackRef = logCallback;
            this.state = TinyInflaterWrapper.tinfl_decompress_callback_to_callback_state_create(fillBufferPointer, in_size, outReadyPointer, out_size,
                object_handle, rawStream, logCallback);
        }

        public TinyInflaterStatus Step()
        {
            // After Dispose, or with no native handle, this returns Failed instead of passing a
            // stale or zero pointer to the step call.
            if (disposed || state == IntPtr.Zero)
                return TinyInflaterStatus.Failed;

            TinyInflaterStatus status = TinyInflaterWrapper.tinfl_decompress_callback_to_callback_state_step(state);
            // This keeps the object reachable until the native step has returned. Otherwise the
            // finalizer could destroy the state, and the delegate fields could be collected, while
            // native code may still call back through them.
            GC.KeepAlive(this);
            return status;
        }

        ~InflaterInputStreamState()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Finalization is suppressed first, so the finalizer cannot run a second destroy after
            // an explicit Dispose.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;
            // The flag is set before the native destroy, so a repeated Dispose or a later
            // finalizer call returns early.
            this.disposed = true;

            if (disposing)
            {
            }

            if (state != IntPtr.Zero)
            {
                TinyInflaterWrapper.tinfl_decompress_callback_to_callback_state_destroy(state);
                // The handle is cleared so that Step sees IntPtr.Zero and does not touch freed
                // native memory.
                state = IntPtr.Zero;
            }
        }
    }

	public static class TinyInflaterWrapper
	{
        private const string DllName = "TinyInflater";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitLibrary_TinyInflater();

        /// <summary>
        /// This runs a whole decompression in one native call and takes the same arguments as the
        /// create call. The delegates only have to stay alive for the duration of this call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void tinfl_decompress_callback_to_callback(FillInputBufferCallback fillBufferPointer, Int32 in_size, OutputBufferReadyCallback outReadyPointer, Int32 out_size,
			IntPtr object_handle, bool rawStream, LogCallback logCallback);    	
		
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr tinfl_decompress_callback_to_callback_state_create(FillInputBufferCallback fillBufferPointer, Int32 in_size, OutputBufferReadyCallback outReadyPointer, Int32 out_size,
			IntPtr object_handle, bool rawStream, LogCallback logCallback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern TinyInflaterStatus tinfl_decompress_callback_to_callback_state_step(IntPtr state);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void tinfl_decompress_callback_to_callback_state_destroy(IntPtr state);

        public static void InitLibrary()
        {
            InitLibrary_TinyInflater();
        }
    }
}
