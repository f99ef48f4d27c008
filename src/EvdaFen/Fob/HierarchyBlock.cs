/*
 * Reads a hierarchy block from a binary stream: a name string, then nodes in depth-first preorder,
 * each as a 16-bit id and a 16-bit child count followed by that many child records. Nodes are
 * shared by id through resourceNodeMap, so a repeated id links to the existing node, letting one
 * node have several parents.
 */
using System.Collections.Generic;
using System.IO;

namespace EvdaFen.Fob
{
  public class HierarchyNode
  {
    public int resID = -1;
    public int childCount;
    public List<HierarchyNode> children = new List<HierarchyNode>();
    public List<HierarchyNode> parents = new List<HierarchyNode>();
  }
  public class HierarchyBlock : BlockResource
  {
    public HierarchyNode rootNode;
    public Dictionary<int, HierarchyNode> resourceNodeMap = new Dictionary<int, HierarchyNode>();
    public override ushort m_blockType
    {
      get
      {
        return 2;
      }
    }
    protected override void DeserializeCore(BinaryReader reader)
    {
      base.DeserializeCore(reader);
      FobLoader.Trace("Deserializing Hierarchy block!!!");
      m_resourceName = reader.ReadString();
      FobLoader.Trace("Heirarchy name:" + m_resourceName);
      DeserializeHierarchyNode(reader, null);
    }
    private void DeserializeHierarchyNode(BinaryReader reader, HierarchyNode parent)
    {
      int key = reader.ReadUInt16();
      int childCount = reader.ReadUInt16();
      HierarchyNode node;
      // A repeated id keeps its first stored childCount; the newly read count is used only to
      // drive the loop below.
      if (!resourceNodeMap.TryGetValue(key, out node))
      {
        node = (resourceNodeMap[key] = new HierarchyNode
        {
          resID = key,
          childCount = childCount
        });
      }
      if (parent != null)
      {
        node.parents.Add(parent);
        parent.children.Add(node);
      }
      else
      {
        // Only the top-level call passes a null parent, so the first node read becomes rootNode.
        this.rootNode = node;
      }
      // Uses the count read from the stream, not node.childCount, so the reader stays aligned even
      // for a repeated id.
      for (int i = 0; i < childCount; i++)
      {
        DeserializeHierarchyNode(reader, node);
      }
    }
  }
}
