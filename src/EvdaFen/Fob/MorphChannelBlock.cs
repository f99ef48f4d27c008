/*
 * Reads a morph channel block (type 9) from a FOB stream. It reads a resource name, a channel name
 * and a one-byte target count, sizes three parallel arrays to that count, and then consumes nested
 * sub-blocks until FobLoader reports none remain. Morph-target sub-blocks fill a weight and a
 * vertex array at the running index. Reference sub-blocks fill a weight and a name and flag the
 * whole channel as a reference. Any other subtype is skipped or raises an exception, depending on
 * FobLoader.SkipUnknownBlockType.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    using System;
    using System.IO;

    using Debug = UnityEngine.Debug;

    public class MorphChannelBlock : BlockResource
    {
        public string       channelName = string.Empty;
        public float[]      targetPercentageArray;
        public Vector3[][]  targetArray;
        public string[]     referenceArray;
        /// <summary>
        /// Set by DeserializeMorphTargetReference once any reference sub-block is read.
        /// NonSerialized keeps it out of serialized data.
        /// </summary>
        [NonSerialized]
        public bool         isReference = false;

        public override ushort m_blockType
        {
            get { return 9; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            FobLoader.Trace("Deserializing morph channel block!!!");
            
            m_resourceName      = reader.ReadString();
            channelName         = reader.ReadString();
            // The count is a single byte, so a channel holds at most 255 targets. Every index
            // written below must stay under this count.
            int morphTargetCount = reader.ReadByte();
            
            targetPercentageArray = new float[morphTargetCount];
            targetArray = new Vector3[morphTargetCount][];
            referenceArray = new string[morphTargetCount];
            
            // Shared by both known subtypes, so targets and references fill one sequence of slots
            // in stream order. Skipped unknown sub-blocks do not advance it.
            int blockIndex = 0;
            while (FobLoader.HasNextBlockResource(reader))
            {
                BlockHeader morphTargetBlockHeader  = FobLoader.DeserializeHeader(reader);
                
                switch ((DataSubType)morphTargetBlockHeader.m_blockType)
                {
                    case DataSubType.SUBTYPE_MORPH_TARGET:
                        // Each sub-block is handed a reader obtained from
                        // FobLoader.GetLimitedReader using the size from its own header.
                        DeserializeMorphTarget(FobLoader.GetLimitedReader(reader, morphTargetBlockHeader.m_blockSize), blockIndex);
                        ++blockIndex;
                        break;
                    case DataSubType.SUBTYPE_MORPH_TARGET_REFERENCE:
                        DeserializeMorphTargetReference(FobLoader.GetLimitedReader(reader, morphTargetBlockHeader.m_blockSize), blockIndex);
                        ++blockIndex;
                        break;
                    default:
                        if (FobLoader.SkipUnknownBlockType)
                        {
                            FobLoader.Skip(reader, morphTargetBlockHeader.m_blockSize);
                        }
                        else
                        {
                            throw new UnknownSubBlockTypeException(morphTargetBlockHeader.m_blockID, morphTargetBlockHeader.m_blockType);
                        }
                        break;
                }
            }
        }
        
        private void DeserializeMorphTarget(BinaryReader reader, int index)
        {
            targetPercentageArray[index]    = reader.ReadSingle();
            
            // NUM_VERTS
            ushort morphTargetVertexCount   = reader.ReadUInt16();
            
            // add target[x] vertex array size x*3
            targetArray[index]              = BlockResource.ReadVector3Array(reader, morphTargetVertexCount);
        }
        
        private void DeserializeMorphTargetReference(BinaryReader reader, int index)
        {
            // One reference sub-block marks the whole channel, even when other slots hold vertex
            // data.
            this.isReference = true;
            targetPercentageArray[index]    = reader.ReadSingle();
            referenceArray[index]           = reader.ReadString();
        }
    }
}
