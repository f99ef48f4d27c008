/*
 * Exceptions raised while loading, all deriving from FobLoaderException so callers can catch them
 * as one type. Most build their message from block ids in the constructor;
 * UnknownSubBlockTypeException instead overrides Message.
 */
using System;


namespace EvdaFen.Fob
{
	public class FobLoaderException : Exception
	{
		public FobLoaderException()
		{
		}

		public FobLoaderException(string message)
			: base(message)
		{
		}

		public FobLoaderException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class DuplicateBlockException : FobLoaderException
	{
		public DuplicateBlockException(ushort blockId)
			: base(string.Format("blockId={0}", blockId))
		{
		}
	}

	public class UnknownBlockTypeException : FobLoaderException
	{
		public UnknownBlockTypeException(ushort blockId, ushort blockType)
			: base(string.Format("blockId={0}, blockType={1}", blockId, blockType))
		{
		}
	}

	public class UnknownSubBlockTypeException : FobLoaderException
	{
		#region Constructors
		/// <summary>
		/// No message reaches the base; the Message override formats the text each time it is read.
		/// </summary>
		public UnknownSubBlockTypeException(ushort subBlockId, ushort subBlockType)
		{
			this.SubBlockId = subBlockId;
			this.SubBlockType = subBlockType;
		}
		#endregion


		#region Instance variables
		/// <summary>
		/// Not set by the constructor, so BlockId and BlockType read 0 until a caller assigns them.
		/// </summary>
		public ushort BlockId { get; set; }
		public ushort BlockType { get; set; }

		public ushort SubBlockId { get; private set; }
		public ushort SubBlockType { get; private set; }
		#endregion


		public override string Message
		{
			get
			{
				return string.Format("blockId={0}, blockType={1}, subBlockId={2}, subBlockType={3}",
					 BlockId, BlockType, SubBlockId, SubBlockType);
			}
		}
	}

	public class JunkAreaException : FobLoaderException
	{
	}

	public class NotEnoughDataException : FobLoaderException
	{
	}

	public class StreamNotProceedException : FobLoaderException
	{
		/// <summary>
		/// Reports that the stream position did not move past the start position while reading the
		/// named block resource.
		/// </summary>
		public StreamNotProceedException(long currentPosition, long startPosition, string blockResourceName)
			: base(string.Format("Stream not proceed curPos={0} <= startPos={1}, block resource was {2}", currentPosition, startPosition, blockResourceName))
		{
		}
	}

	public class MissingTopLevelBlockException : FobLoaderException
	{
	}

	public class MissingLinkReferenceException : FobLoaderException
	{
		public MissingLinkReferenceException(string message)
			: base(message)
		{
		}
	}
}
