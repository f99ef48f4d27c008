/*
 * Base for resources decoded from block data: Deserialize stores the file version in m_version and
 * then calls the overridable DeserializeCore, which subclasses extend to read their own fields.
 * Static helpers read colors, vectors, quaternions, transforms, typed parameter tables and raw
 * arrays from a BinaryReader. The array readers throw NotEnoughDataException when the stream holds
 * fewer bytes than requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

namespace EvdaFen.Fob
{
	public abstract class BlockResource
	{
		/// <summary>
		/// Holds 1 until Deserialize assigns the version passed in.
		/// </summary>
		public int m_version = 1;
		public ushort m_blockID;
		public string m_resourceName = string.Empty;

		/// <summary>
		/// 0xffff means no id and gives -1; any other value is widened unchanged, so 12 gives 12.
		/// </summary>
		public int m_resourceID {
			get { return (m_blockID == 0xffff ? -1 : (int)m_blockID); }
		}

		public abstract ushort m_blockType { get; }

		protected BlockResource() { }

		/// <summary>
		/// The version is stored before DeserializeCore runs, so overrides can branch on m_version
		/// for the data they are reading.
		/// </summary>
		public void Deserialize(BinaryReader reader, int version)
		{
			m_version = version;
			DeserializeCore(reader);
		}

		/// <summary>
		/// The base implementation only writes a trace line and reads nothing from the stream.
		/// </summary>
		protected virtual void DeserializeCore(BinaryReader reader)
		{
			FobLoader.Trace("Deserializing {0} Version={1}", GetType().Name, m_version);
		}

		/// <summary>
		/// Reads three floats and fixes alpha at 1.
		/// </summary>
		protected static Color ReadRgb(BinaryReader reader)
		{
			var floats = ReadSingleArray(reader, 3);
			return new Color(floats[0], floats[1], floats[2], 1.0f);
		}

		protected static Color ReadRgba(BinaryReader reader)
		{
			var floats = ReadSingleArray(reader, 4);
			return new Color(floats[0], floats[1], floats[2], floats[3]);
		}

		protected static Vector2 ReadVector2(BinaryReader reader)
		{
			var floats = ReadSingleArray(reader, 2);
			return new Vector2(floats[0], floats[1]);
		}

		protected static Vector3 ReadVector3(BinaryReader reader)
		{
			float[] floats = ReadSingleArray(reader, 3);
			return new Vector3(floats[0], floats[1], floats[2]);
		}

		protected static Quaternion ReadQuaternion(BinaryReader reader)
		{
			var floats = ReadSingleArray(reader, 4);
			return new Quaternion(floats[0], floats[1], floats[2], floats[3]);
		}

		/// <summary>
		/// Reads position, rotation and scale. Version 1 files store no scale, which is then one.
		/// </summary>
		protected static void ReadTransform(BinaryReader reader, int version, out Vector3 pos, out Quaternion rot, out Vector3 scale)
		{
			pos = ReadVector3(reader);
			rot = ReadQuaternion(reader);
			scale = version == 1 ? Vector3.one : ReadVector3(reader);
		}

		/// <summary>
		/// Reads name, type and value entries until FobLoader.RemainingLength reports nothing left,
		/// so it consumes whatever that call counts as remaining.
		/// </summary>
		protected static Dictionary<string, object> ReadParameters(BinaryReader reader)
		{
			var parameters = new Dictionary<string, object>();

			while(0 < FobLoader.RemainingLength(reader))
			{
				FobLoader.Trace("remaining length={0}", FobLoader.RemainingLength(reader));

				string paramName = reader.ReadString();
				object paramValue = null;

				// Each entry is a string name, then a one-byte type code, then a value whose
				// layout depends on that code.
				var paramType = reader.ReadByte();
				switch((ParamDataType)paramType)
				{
				case ParamDataType.TYPE_STRING:
					paramValue = reader.ReadString();
					break;
				case ParamDataType.TYPE_FLOAT:
					paramValue = reader.ReadSingle();
					break;
				case ParamDataType.TYPE_BOOL:
				// Booleans are stored as a raw byte, so callers get a byte, not a bool.
				case ParamDataType.TYPE_U8:
					paramValue = reader.ReadByte();
					break;
				case ParamDataType.TYPE_U16:
					paramValue = reader.ReadUInt16();
					break;
				case ParamDataType.TYPE_U32:
					paramValue = reader.ReadUInt32();
					break;
				case ParamDataType.TYPE_S8:
					paramValue = reader.ReadSByte();
					break;
				case ParamDataType.TYPE_S16:
					paramValue = reader.ReadInt16();
					break;
				case ParamDataType.TYPE_S32:
					paramValue = reader.ReadInt32();
					break;
				case ParamDataType.TYPE_VECTOR:
					// A vector is a 16-bit element count followed by that many floats, so a count
					// of 3 reads 12 more bytes and yields a float[].
					var numElems = reader.ReadUInt16();
					paramValue = ReadSingleArray(reader, numElems);
					break;
				default:
					FobLoader.Warning("{0} Unknown parameter type: {1}", paramName, paramType);
					break;
				}

				// Entries with an unknown type code are warned about and left out; Dictionary.Add
				// throws ArgumentException if a name repeats.
				if(null != paramValue)
				{
					FobLoader.Trace("{0}={1}", paramName, paramValue);
					parameters.Add(paramName, paramValue);
				}
			}

			return parameters;
		}


		#region BinaryReader extensions
		protected static ushort[] ReadUInt16Array(BinaryReader reader, int size)
		{
			// Needs exactly size times 2 bytes; for size 4 that is 8 bytes, and a short read
			// throws instead of returning a partial array.
			int length = size * sizeof(ushort);

			byte[] bytes = reader.ReadBytes(length);
			if(bytes.Length != length) {
				throw new NotEnoughDataException();
			}

			var output = new ushort[size];

			// BlockCopy moves raw bytes, so values come out in the machine's byte order.
			Buffer.BlockCopy(bytes, 0, output, 0, bytes.Length);

			return output;
		}

		protected static float[] ReadSingleArray(BinaryReader reader, int size)
		{
			// For size 3 this asks for 12 bytes and throws if fewer arrive.
			int length = size * sizeof(float);

			byte[] bytes = reader.ReadBytes(length);
			if(bytes.Length != length) {
				throw new NotEnoughDataException();
			}

			var output = new float[size];

			Buffer.BlockCopy(bytes, 0, output, 0, bytes.Length);

			return output;
		}

		protected static Vector2[] ReadVector2Array(BinaryReader reader, int size)
		{
			// Element size comes from Marshal.SizeOf, two floats for Vector2, so 10 elements need
			// 80 bytes.
			int length = size * Marshal.SizeOf(typeof(Vector2));

			var bytes = reader.ReadBytes(length);
			if(bytes.Length != length) {
				throw new NotEnoughDataException();
			}

			var output = new Vector2[size];
			// The array is pinned so Marshal.Copy can write the bytes straight into its memory;
			// the finally block frees the handle even if the copy throws.
			var handle = GCHandle.Alloc(output, GCHandleType.Pinned);
			try {
				Marshal.Copy(bytes, 0, handle.AddrOfPinnedObject(), bytes.Length);
			} finally {
				handle.Free();
			}

			return output;
		}

		protected static Vector3[] ReadVector3Array(BinaryReader reader, int size)
		{
			// Three floats per element, so 10 elements read 120 bytes.
			int length = size * Marshal.SizeOf(typeof(Vector3));

			var bytes = reader.ReadBytes(length);
			if(bytes.Length != length) {
				throw new NotEnoughDataException();
			}

			var output = new Vector3[size];
			var handle = GCHandle.Alloc(output, GCHandleType.Pinned);
			try {
				Marshal.Copy(bytes, 0, handle.AddrOfPinnedObject(), bytes.Length);
			} finally {
				handle.Free();
			}

			return output;
		}
		#endregion
	};
}
