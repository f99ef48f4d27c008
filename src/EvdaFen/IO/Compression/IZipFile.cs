/*
 * Describes a zip archive as a disposable collection of entries with a settable buffer size and an
 * extract-progress event. Each entry reports its file name, directory flag, compression method and
 * sizes. An entry can extract to a base directory or to a stream, or open a reader stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EvdaFen.IO.Compression
{
	public enum CompressionMethod
	{
		/// <summary>
		/// The explicit values keep each member's integer form fixed no matter how the members are
		/// ordered.
		/// </summary>
		None = 0,
		Deflate = 8
	}

	public enum InflateMethod
	{
		/// <summary>
		/// Selects between two inflate options, and ZLib is the zero-valued default.
		/// </summary>
		ZLib,
		TinyInflater
	}

	public interface IZipEntry
	{
		string FileName {get;}
		bool IsDirectory {get;}
		CompressionMethod CompressionMethod {get;}
		long CompressedSize {get;}
		long UncompressedSize {get;}
		void Extract(string baseDirectory);
		void Extract(Stream stream);
		Stream OpenReader();
	}

	public interface IZipFile : IDisposable
	{
		event EventHandler<ExtractProgressEventArgs> ExtractProgress;
		string Name {get;}
		int BufferSize {get;set;}
		ICollection<IZipEntry> Entries {get;}
		void ExtractAll(string basePath);
	}
}
