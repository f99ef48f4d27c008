/*
 * Block type 4096 reads a version string into m_resourceName and sets m_version from the integer
 * after its first underscore, logging both.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    using System;
    using System.IO;

    using Debug = UnityEngine.Debug;

    public class VersionBlock : BlockResource
    {
        public override ushort m_blockType
        {
            get { return 4096; }
        }

        protected override void DeserializeCore(BinaryReader reader)
        {
            base.DeserializeCore(reader);
            
            m_resourceName      = reader.ReadString();
            int version;
            // For "abc_2", the text after the underscore is "2", giving version 2. With no
            // underscore, IndexOf returns -1, so the whole string is parsed. If parsing fails,
            // m_version keeps its previous value.
            if (int.TryParse(m_resourceName.Substring(m_resourceName.IndexOf('_') + 1), out version))
            {
                m_version           = version;
            }
			FobLoader.Trace("Version string={0}, int={1}", m_resourceName, m_version);
        }
    }
}
