/*
 * Reads a transform object block (type 8): a resource name, then a transform read for the block's
 * m_version. The position, rotation and scale are stored in Pos, Rot and Scale, which hold zero,
 * identity and one until deserialization.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    using System.IO;

    using Debug = UnityEngine.Debug;

    public class TransformObjectBlock : BlockResource
    {
        public Vector3   Pos   = Vector3.zero;
        public Quaternion Rot   = Quaternion.identity; 
        public Vector3   Scale = Vector3.one;

        public override ushort m_blockType
        {
            get { return 8; }
        }
        
        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            
            FobLoader.Trace("Deserializing transform object block!!!");
            
            m_resourceName = reader.ReadString();
            // The out arguments write straight into the public fields, so all three are replaced
            // together.
            ReadTransform(reader, m_version, out Pos, out Rot, out Scale);
        }
    }
}
