/*
 * Declares three cdecl callback delegates that native decoding code calls to fill an input buffer,
 * report the header and write scanlines, each receiving an object handle.
 */
using System;
using System.Runtime.InteropServices;

namespace EvdaFen.Imaging.JpegTurbo
{
	/// <summary>
	/// bytesAvailable is passed by reference, so the callback can both read it and update it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FillBufferCallback(IntPtr internalBuffer, ref int bytesAvailable, out IntPtr dummy, IntPtr objectHandle);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void OnHeaderReadyCallback(int width, int height, int depth, int samples, IntPtr objectHandle);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void WriteScanlineCallback(IntPtr internalBuffer, int bytesAvailable, IntPtr objectHandle);
}
