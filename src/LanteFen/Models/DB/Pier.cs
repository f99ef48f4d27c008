/*
 * Gives Pier the same row-filling behaviour as Structure: each typed setter is overridden, but its
 * switch holds only a default branch that hands the name and value to the base implementation.
 * Pier declares no properties of its own here, so every value lands wherever Structure's setters
 * put it. These switches are where Pier-specific names would go, because a case placed above
 * default takes that name away from Structure.
 */
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	/// <summary>
	/// Because these setters override Structure's, a caller holding a Pier through a Structure
	/// reference still reaches these overrides.
	/// </summary>
	public class Pier : Structure, IDataAccessObject, IUpgradable
	{
		public override void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				// If a new case above this default handles a name that Structure also stores, it
				// must still call base, or Structure's field for that name stops being set.
				default:
					base.SetInt(columnName, value);
					break;
			}
		}

		public override void SetFloat(string columnName, float value)
		{
			switch (columnName)
			{
				default:
					base.SetFloat(columnName, value);
					break;
			}
		}

		public override void SetDouble(string columnName, double value)
		{
			switch (columnName)
			{
				default:
					base.SetDouble(columnName, value);
					break;
			}
		}

		public override void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				default:
					base.SetBool(columnName, value);
					break;
			}
		}

		public override void SetString(string columnName, string value)
		{
			switch (columnName)
			{
				default:
					base.SetString(columnName, value);
					break;
			}
		}

		public override void SetDateTime(string columnName, DateTime value)
		{
			switch (columnName)
			{
				default:
					base.SetDateTime(columnName, value);
					break;
			}
		}

		public override void SetByte(string columnName, byte value)
		{
			switch (columnName)
			{
				default:
					base.SetByte(columnName, value);
					break;
			}
		}

		public override void SetSByte(string columnName, sbyte value)
		{
			switch (columnName)
			{
				default:
					base.SetSByte(columnName, value);
					break;
			}
		}

		public override void SetInt16(string columnName, Int16 value)
		{
			switch (columnName)
			{
				default:
					base.SetInt16(columnName, value);
					break;
			}
		}

		public override void SetUInt16(string columnName, UInt16 value)
		{
			switch (columnName)
			{
				default:
					base.SetUInt16(columnName, value);
					break;
			}
		}

		public override void SetUInt32(string columnName, UInt32 value)
		{
			switch (columnName)
			{
				default:
					base.SetUInt32(columnName, value);
					break;
			}
		}

		public override void SetLong(string columnName, Int64 value)
		{
			switch (columnName)
			{
				default:
					base.SetLong(columnName, value);
					break;
			}
		}

		public override void SetDecimal(string columnName, decimal value)
		{
			switch (columnName)
			{
				default:
					base.SetDecimal(columnName, value);
					break;
			}
		}

		public override void SetByteArray(string columnName, Byte[] value)
		{
			switch (columnName)
			{
				default:
					base.SetByteArray(columnName, value);
					break;
			}
		}
	}
}
