using System;
using System.Collections.Generic;
using System.IO;

namespace EvdaFen.Fob
{
	/// <summary>
	/// Reads a FOB file: a run of blocks, each an 8-byte header (ID, type, payload size) and its
	/// payload. A version block sets the version of the blocks after it. Blocks with a resource ID
	/// are kept by that ID; morph targets that name a reference block are then linked to it.
	/// </summary>
	public class FobLoader
	{
		private const int HeaderSize = 8;

		/// <summary>
		/// When true, blocks and sub-blocks of unknown type are skipped with a warning instead of
		/// failing the load.
		/// </summary>
		public static bool SkipUnknownBlockType = true;

		public FobLoader(string fileName)
		{
			FileName = fileName;
			Version = 1;
			Blocks = new Dictionary<int, BlockResource>();
			BlockList = new List<BlockResource>();
		}

		public string FileName { get; private set; }

		public int Version { get; private set; }

		/// <summary>
		/// Blocks by resource ID; blocks whose ID is 0xffff are only in BlockList.
		/// </summary>
		public Dictionary<int, BlockResource> Blocks { get; private set; }

		public List<BlockResource> BlockList { get; private set; }

		public HierarchyBlock Hierarchy { get; private set; }

		public void Load(Stream stream)
		{
			var reader = new BinaryReader(stream);
			while (HasNextBlockResource(reader))
			{
				BlockHeader header = DeserializeHeader(reader);
				BlockResource block = CreateBlock(header.m_blockType);
				if (block == null)
				{
					if (!SkipUnknownBlockType)
						throw new UnknownBlockTypeException(header.m_blockID, header.m_blockType);
					Warning("{0}: skipping block {1} of unknown type {2}", FileName, header.m_blockID, header.m_blockType);
					Skip(reader, header.m_blockSize);
					continue;
				}

				block.m_blockID = header.m_blockID;
				BinaryReader blockReader = GetLimitedReader(reader, header.m_blockSize);
				block.Deserialize(blockReader, Version);
				if (header.m_blockSize > 0 && blockReader.BaseStream.Position <= 0)
					throw new StreamNotProceedException(blockReader.BaseStream.Position, 0, block.m_resourceName);
				if (0 < RemainingLength(blockReader))
					Warning("{0}: block {1} left {2} bytes unread", FileName, header.m_blockID, RemainingLength(blockReader));

				if (block is VersionBlock)
					Version = block.m_version;
				if (block is HierarchyBlock)
					Hierarchy = (HierarchyBlock)block;

				if (block.m_resourceID >= 0)
				{
					if (Blocks.ContainsKey(block.m_resourceID))
						throw new DuplicateBlockException(header.m_blockID);
					Blocks.Add(block.m_resourceID, block);
				}
				BlockList.Add(block);
			}

			Link();
		}

		private void Link()
		{
			if (Hierarchy != null && Hierarchy.rootNode != null)
			{
				if (!Blocks.ContainsKey(Hierarchy.rootNode.resID))
					throw new MissingTopLevelBlockException();
				foreach (var resID in Hierarchy.resourceNodeMap.Keys)
				{
					if (!Blocks.ContainsKey(resID))
						throw new MissingLinkReferenceException(string.Format("{0}: hierarchy node {1}", FileName, resID));
				}
			}

			var references = new Dictionary<string, MorphChannelReferenceBlock>();
			foreach (var block in BlockList)
			{
				var reference = block as MorphChannelReferenceBlock;
				if (reference != null)
					references[reference.m_resourceName] = reference;
			}
			foreach (var block in BlockList)
			{
				var channel = block as MorphChannelBlock;
				if (channel == null || !channel.isReference)
					continue;
				for (int i = 0; i < channel.referenceArray.Length; ++i)
				{
					string name = channel.referenceArray[i];
					if (name == null)
						continue;
					MorphChannelReferenceBlock reference;
					if (!references.TryGetValue(name, out reference))
						throw new MissingLinkReferenceException(string.Format("{0}: morph target reference {1}", FileName, name));
					channel.targetArray[i] = reference.vertexArray;
				}
			}
		}

		private static BlockResource CreateBlock(ushort blockType)
		{
			switch ((DataBlockType)blockType)
			{
			case DataBlockType.TYPE_HIERARCHY:
				return new HierarchyBlock();
			case DataBlockType.TYPE_SKIN_BINDING:
				return new SkinBindingBlock();
			case DataBlockType.TYPE_VISUAL_OBJECT:
				return new VisualObjectBlock();
			case DataBlockType.TYPE_TRANSFORM_OBJECT:
				return new TransformObjectBlock();
			case DataBlockType.TYPE_MORPH_CHANNEL:
				return new MorphChannelBlock();
			case DataBlockType.TYPE_MORPH_CHANNEL_REFERENCE:
				return new MorphChannelReferenceBlock();
			case DataBlockType.TYPE_VER:
				return new VersionBlock();
			default:
				return blockType == 0 ? new NullBlock() : null;
			}
		}

		#region Reading helpers
		public static long RemainingLength(BinaryReader reader)
		{
			return reader.BaseStream.Length - reader.BaseStream.Position;
		}

		/// <summary>
		/// False at the end of the data; fewer bytes left than a header are junk.
		/// </summary>
		public static bool HasNextBlockResource(BinaryReader reader)
		{
			long remaining = RemainingLength(reader);
			if (remaining == 0)
				return false;
			if (remaining < HeaderSize)
				throw new JunkAreaException();
			return true;
		}

		public static BlockHeader DeserializeHeader(BinaryReader reader)
		{
			var header = new BlockHeader();
			header.m_blockID = reader.ReadUInt16();
			header.m_blockType = reader.ReadUInt16();
			header.m_blockSize = reader.ReadUInt32();
			return header;
		}

		/// <summary>
		/// Takes the next size bytes into a reader of their own, whose position starts at 0 and
		/// whose length is size.
		/// </summary>
		public static BinaryReader GetLimitedReader(BinaryReader reader, uint size)
		{
			if (size > RemainingLength(reader))
				throw new NotEnoughDataException();
			byte[] bytes = reader.ReadBytes((int)size);
			if (bytes.Length != size)
				throw new NotEnoughDataException();
			return new BinaryReader(new MemoryStream(bytes, false));
		}

		public static void Skip(BinaryReader reader, long size)
		{
			if (size > RemainingLength(reader))
				throw new NotEnoughDataException();
			reader.BaseStream.Seek(size, SeekOrigin.Current);
		}
		#endregion

		#region Tracing
		public static void Trace(string format, params object[] args)
		{
			EvdaFenDebugTrace.TaggedTrace(typeof(FobLoader).Name, format, args);
		}

		public static void Warning(string format, params object[] args)
		{
			EvdaFenDebugTrace.TaggedWarning(typeof(FobLoader).Name, format, args);
		}
		#endregion
	}
}
