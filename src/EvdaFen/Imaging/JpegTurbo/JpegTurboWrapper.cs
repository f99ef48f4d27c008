/*
 * Exposes the native jpeg-turbo library's initialization and decompression entry points as static
 * managed methods, with decompression driven by caller-supplied callbacks and a handle.
 */
namespace EvdaFen.Imaging.JpegTurbo {
    using System;
    using System.Runtime.InteropServices;
    
    
    public class JpegTurboWrapper {
        
        private const string DllName = "jpeg-turbo";
        
        /// <summary>
        /// The Cdecl convention must match how the native library exports these functions, or the
        /// stack is unbalanced on return.
        /// </summary>
        [DllImport("jpeg-turbo", EntryPoint="InitLibrary_JpegTurbo", CallingConvention=CallingConvention.Cdecl)]
        private static extern void InitLibrary_JpegTurbo();
        
        [DllImport("jpeg-turbo", EntryPoint="Decompress_JpegTurbo", CallingConvention=CallingConvention.Cdecl)]
        private static extern void Decompress_JpegTurbo(FillBufferCallback fillBufferCallback, int buffersize, WriteScanlineCallback writeScanlineCallback, OnHeaderReadyCallback headerCallback, IntPtr objectHandle);

        public static void InitLibrary() {
            InitLibrary_JpegTurbo();
        }
        
        /// <summary>
        /// Any exception from the native call, such as a library or entry point that fails to load,
        /// is logged to the Unity console and swallowed, so callers get no failure signal.
        /// </summary>
        public static void Decompress(FillBufferCallback fillBufferCallback, int buffersize, WriteScanlineCallback writeScanlineCallback, OnHeaderReadyCallback headerCallback, IntPtr objectHandle) {
            try {
                Decompress_JpegTurbo(fillBufferCallback, buffersize, writeScanlineCallback, headerCallback, objectHandle);
            }
            catch (Exception e) {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
