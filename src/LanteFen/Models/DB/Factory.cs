/*
 * Declares a Factory as a Structure with two extra properties, RecipeText and SecondBuildTime. Its
 * SetInt and SetString first pass the name and value to the Structure setter. If the name is
 * SecondBuildTime or RecipeText, they then also store the value in the Factory property. Every
 * other setter only forwards to Structure.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
	public class Factory : Structure, IDataAccessObject, IDataSetter, IEditable, IUpgradable
	{
		/// <summary>
		/// These two properties have their own column names but no index.
		/// </summary>
		[Column("recipe_text")]
		public string RecipeText { get; set; }

		[Column("second_build_time")]
		public int SecondBuildTime { get; set; }

		/// <summary>
		/// The base call comes first, so Structure still receives every int before this class
		/// checks for its own name. A null name returns only after the base call.
		/// </summary>
		public override void SetInt(string columnName, int value)
		{
			base.SetInt(columnName, value);
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "SecondBuildTime"))
			{
				return;
			}
			this.SecondBuildTime = value;
		}

		public override void SetFloat(string columnName, float value)
		{
			base.SetFloat(columnName, value);
		}

		public override void SetDouble(string columnName, double value)
		{
			base.SetDouble(columnName, value);
		}

		public override void SetBool(string columnName, bool value)
		{
			base.SetBool(columnName, value);
		}

		/// <summary>
		/// Follows the same order as SetInt: Structure handles the call, then RecipeText is set
		/// only when the name matches exactly.
		/// </summary>
		public override void SetString(string columnName, string value)
		{
			base.SetString(columnName, value);
			string name = columnName;
			if (name == null)
			{
				return;
			}
			if (!(name == "RecipeText"))
			{
				return;
			}
			this.RecipeText = value;
		}

		public override void SetDateTime(string columnName, DateTime value)
		{
			base.SetDateTime(columnName, value);
		}

		public override void SetByte(string columnName, byte value)
		{
			base.SetByte(columnName, value);
		}

		public override void SetSByte(string columnName, sbyte value)
		{
			base.SetSByte(columnName, value);
		}

		public override void SetInt16(string columnName, short value)
		{
			base.SetInt16(columnName, value);
		}

		public override void SetUInt16(string columnName, ushort value)
		{
			base.SetUInt16(columnName, value);
		}

		public override void SetUInt32(string columnName, uint value)
		{
			base.SetUInt32(columnName, value);
		}

		public override void SetLong(string columnName, long value)
		{
			base.SetLong(columnName, value);
		}

		public override void SetDecimal(string columnName, decimal value)
		{
			base.SetDecimal(columnName, value);
		}

		public override void SetByteArray(string columnName, byte[] value)
		{
			base.SetByteArray(columnName, value);
		}
	}
}
