/*
 * Blend node of kind mask with no fields of its own; Clone copies through the base copy
 * constructor.
 */
using UnityEngine;


namespace EvdaFen.Fob
{
	public class MaskNode : BlendNode
	{
		#region Constructors
		public MaskNode(string name)
			: base(name)
		{
		}


		public MaskNode(MaskNode other)
			: base(other)
		{
		}
		#endregion


		public override BlendNodeType BlendNodeType
		{
			get
			{
				return BlendNodeType.mask;
			}
		}


		public override object Clone()
		{
			return new MaskNode(this);
		}
	}
}
