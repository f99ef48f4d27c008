/*
 * Reads a skin binding block (type 5). It reads a resource name and an initial skin transform,
 * which it keeps both as separate position, rotation and scale and as a TRS matrix. It then reads
 * a 16-bit bone count and, for each bone, a name and a bind transform that becomes a pose matrix.
 * The transforms are read according to m_version, and version 1 also inverts each bone rotation.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    using System;
    using System.IO;

    using Debug = UnityEngine.Debug;

    public class SkinBindingBlock : BlockResource
    {
        public string[]         boneNames       = null;
        public Matrix4x4[]      bonePoses       = null;
        public Vector3          skinIniPos      = Vector3.zero;
        public Quaternion       skinIniRot      = Quaternion.identity;
        public Vector3          skinIniScale    = Vector3.one;
        [NonSerialized]
        public Matrix4x4        skinIniMatrix   = Matrix4x4.identity;

        public override ushort m_blockType
        {
            get { return 5; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            
            FobLoader.Trace("Deserializing skin binding block!!!");
            
            m_resourceName  = reader.ReadString();
            Vector3 pos;
            Quaternion rot;
            Vector3 scale;

            BlockResource.ReadTransform(reader, m_version, out pos, out rot, out scale);

			skinIniPos   = pos;
			skinIniRot   = rot;
			skinIniScale = scale;
			
			// The matrix is built from the inverse of the rotation, while skinIniRot keeps the
			// rotation as read.
			skinIniMatrix.SetTRS(skinIniPos, Quaternion.Inverse(skinIniRot), skinIniScale);

            // A count of zero leaves both bone arrays empty rather than null.
            ushort arraySize = reader.ReadUInt16();
            
            boneNames = new string[arraySize];
            bonePoses = new Matrix4x4[arraySize];
            for (int i = 0; i < arraySize; ++i)
            {
                Vector3 boundPos;
                Vector3 boneScale;
                Quaternion boundRotY;
                boneNames[i] = reader.ReadString();
                BlockResource.ReadTransform(reader, m_version, out boundPos, out boundRotY, out boneScale);
				// Only version 1 inverts the bone rotation; any other version builds the pose from
				// the rotation as read.
				if (m_version == 1)
				{
	                boundRotY = Quaternion.Inverse(boundRotY);
				}
				bonePoses[i].SetTRS(boundPos, boundRotY, boneScale);
            }
        }
    }
}
