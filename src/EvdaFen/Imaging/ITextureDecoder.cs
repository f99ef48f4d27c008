/*
 * Decodes a texture stream into raw byte arrays, optionally reporting the header through a
 * callback. The decoder exposes count, size, row stride, format and a mipmap flag. It also accepts
 * raw data directly, holds target sizes and a buffer start, and clears its temporaries on request.
 */
using System.IO;
using UnityEngine;

namespace EvdaFen.Imaging
{
	/// <summary>
	/// Delivers decoded bytes starting at offset, along with their texture format, their x, y and z
	/// position and their width, height and depth.
	/// </summary>
	public delegate void OnDataReady(byte[] data, int offset, TextureFormat textureFormat, int x, int y, int z, int width, int height, int depth);

	/// <summary>
	/// Reports width, height and depth together with an int array named bits.
	/// </summary>
	public delegate void OnHeaderReady(int width, int height, int depth, int[] bits);

	public interface ITextureDecoder
	{
		void Decode(Stream stream, OnHeaderReady onHeaderReady = null);
		byte[][] RawDataList {get;}
		int TextureCount {get;}
		byte[] RawData {get;}
		int Width {get;}
		int Height {get;}
		int RowStride {get;}
		TextureFormat TextureFormat {get;}
		bool MipMap {get;}
		void SetRawData(byte[] rawData, int width, int height, int rowStride);
		int TargetWidth {get;set;}
		int TargetHeight {get;set;}
		int BufferStart {get;set;}
		void ClearTemporaries();
	}
}
