using System;
using System.Runtime.InteropServices;

namespace EvdaFen.Imaging
{
    /// <summary>
    /// Static entry points into the native imaging library; InitLibrary is meant to be called
    /// before any other.
    /// </summary>
    public static class ImagingWrapper
    {
        private const string DllName = "Imaging";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitLibrary_Imaging();

        /// <summary>
        /// Restores one PNG row in place, as PngDefilter.Defilter does: both rows hold bpp leading
        /// bytes before the row's data, which ends at rowSize.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PngDefilter(IntPtr cur, int rowSize, IntPtr prev, int bpp, int filterType);

        public static void InitLibrary()
        {
            InitLibrary_Imaging();
        }
    }
}
