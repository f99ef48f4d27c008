/*
 * Block type 0 keeps no payload: after the base fields, it calls FobLoader.Skip with the full
 * length of the reader's base stream.
 */
namespace EvdaFen.Fob
{
    using System.IO;

    public class NullBlock : BlockResource
    {
        public override ushort m_blockType
        {
            get { return 0; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            
            FobLoader.Skip(reader, reader.BaseStream.Length);
        }
    }
}
