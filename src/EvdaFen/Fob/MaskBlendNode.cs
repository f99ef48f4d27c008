/*
 * Blend node of kind mask_blend that adds an InvertMask flag, kept in the base's bool parameter
 * table.
 */
using System.IO;

using UnityEngine;


namespace EvdaFen.Fob
{
	public class MaskBlendNode : BlendNode
	{
		#region Constructors
		public MaskBlendNode(string name)
			: base(name)
		{
			InvertMask = false;
		}


		protected MaskBlendNode(MaskBlendNode other)
			: base(other)
		{
			this.InvertMask = other.InvertMask;
		}
		#endregion


		public bool InvertMask
		{
			get
			{
				// The cast needs the "invertMask" entry to exist, which both constructors ensure
				// by setting it.
				return (bool)boolParams["invertMask"];
			}
			set
			{
				SetBool("invertMask", value);
			}
		}


		public override BlendNodeType BlendNodeType
		{
			get
			{
				return BlendNodeType.mask_blend;
			}
		}


		public override object Clone()
		{
			return new MaskBlendNode(this);
		}

		protected override void DeserializeBlendNodeSpecific(BinaryReader reader)
		{
			// Reads one byte; any nonzero value means inverted.
			InvertMask = (0 != reader.ReadByte());
		}
	}
}
