/*
 * Reads a visual object block (type 7) in the same layout as the type 8 transform block: a
 * resource name, then a transform read for m_version into Pos, Rot and Scale.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    using System.IO;

    using Debug = UnityEngine.Debug;
 
    public class VisualObjectBlock : BlockResource
    {
        public Vector3   Pos   = Vector3.zero;
        public Quaternion Rot   = Quaternion.identity;
        public Vector3   Scale = Vector3.one;

        public override ushort m_blockType
        {
            get { return 7; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            
            FobLoader.Trace("Deserializing visual object block!!!");
            
            m_resourceName = reader.ReadString();
            // The out arguments overwrite the default zero, identity and one values in the public
            // fields.
            ReadTransform(reader, m_version, out Pos, out Rot, out Scale);
        }
    }
}
