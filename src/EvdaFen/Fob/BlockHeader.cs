/*
 * Describes a block by id, type and size; id 0xffff reads as resource id -1.
 */
using UnityEngine;

namespace EvdaFen.Fob
{
public sealed class BlockHeader {
    public ushort m_blockID;
    public ushort m_blockType;
    public uint m_blockSize;

    public BlockHeader() { }

    public int m_resourceID {
        get { return (m_blockID == 0xffff ? -1 : (int)m_blockID); }
    }
};
}
