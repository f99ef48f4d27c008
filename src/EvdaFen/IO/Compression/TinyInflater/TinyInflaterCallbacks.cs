/*
 * Declares the inflater status codes and three cdecl callback delegates for native code. The
 * callbacks pull input into a buffer, pass log messages and hand over ready output, and each one
 * receives an object handle.
 */
using System;
using System.Runtime.InteropServices;

namespace EvdaFen.IO.Compression.TinyInflater
{
	/// <summary>
	/// Negative values are failures and zero is Done, while the positive values are NeedsMoreInput
	/// and HasMoreOutput, so a sign check separates failures from the other states.
	/// </summary>
	public enum TinyInflaterStatus
	{
		BadParam = -3,
		Adler32Mismatch = -2,
		Failed = -1,
		Done = 0,
		NeedsMoreInput = 1,
		HasMoreOutput = 2
	}

	/// <summary>
	/// Any delegate instance marshalled to native code must stay referenced for as long as native
	/// code can call it, because the garbage collector may otherwise free it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool FillInputBufferCallback(IntPtr publicBuffer, int bytesToFill, IntPtr objectHandle, out int bytesAvailable, out bool hasMoreInput);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void LogCallback(string message, IntPtr objectHandle);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool OutputBufferReadyCallback(IntPtr publicBuffer, int bytesAvailable, IntPtr objectHandle);
}
