using System;
using System.Collections.Generic;
using System.IO;


namespace EvdaFen.Fob
{
	/// <summary>
	/// A named node of a material's blend tree; named flags are kept in boolParams.
	/// </summary>
	public abstract class BlendNode : ICloneable
	{
		#region Constructors
		protected BlendNode(string name)
		{
			Name = name;
		}


		/// <summary>
		/// Copies the name and the flags, so a clone can change its flags without touching the
		/// original.
		/// </summary>
		protected BlendNode(BlendNode other)
		{
			Name = other.Name;
			boolParams = new Dictionary<string, object>(other.boolParams);
		}
		#endregion


		protected Dictionary<string, object> boolParams = new Dictionary<string, object>();

		public string Name { get; set; }

		public abstract BlendNodeType BlendNodeType { get; }


		public abstract object Clone();


		protected void SetBool(string name, bool value)
		{
			boolParams[name] = value;
		}

		/// <summary>
		/// Reads what follows the common part of the node in the file; the base node has nothing
		/// more.
		/// </summary>
		protected virtual void DeserializeBlendNodeSpecific(BinaryReader reader)
		{
		}
	}
}
