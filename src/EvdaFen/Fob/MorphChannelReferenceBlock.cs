/*
 * Reads block type 11. After the base fields, it reads a resource name, then a 16-bit vertex
 * count, then that many Vector3 values into vertexArray.
 */
namespace EvdaFen.Fob
{
    using System.IO;

    using UnityEngine;
    
    internal class MorphChannelReferenceBlock : BlockResource
    {
        public Vector3[] vertexArray;

        public override ushort m_blockType
        {
            get { return 11; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            m_resourceName = reader.ReadString();

            // NUM_VERTS
            ushort arraySize = reader.ReadUInt16();

            // The count is an unsigned 16-bit value, so at most 65535 vertices are read.
            vertexArray = BlockResource.ReadVector3Array(reader, arraySize);
        }
    }
}
