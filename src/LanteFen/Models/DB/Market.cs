/*
 * Specializes Structure for markets while reading rows in the same way. Each IDataSetter override
 * passes the column name and value straight to the Structure implementation. So which names are
 * recognized, and what happens to unknown ones, is decided entirely in that base class. A
 * market-only property would need its case added in the matching override.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB {
	/// <summary>
	/// The attribute covers Market itself. Binary serialization also needs Structure to be
	/// serializable, and that is decided in that class.
	/// </summary>
	[Serializable]
	public class Market : Structure, IDataAccessObject, IDataSetter {
	
		#region Data Setter
		/// <summary>
		/// Every override only forwards to Structure. They are kept so that market-specific columns
		/// can be handled here before the base call.
		/// </summary>
		public override void SetInt (string columnName, int value)
		{
			base.SetInt (columnName, value);
		}
		
		public override void SetFloat (string columnName, float value)
		{
			base.SetFloat (columnName, value);
		}
		
		public override void SetDouble (string columnName, double value)
		{
			base.SetDouble (columnName, value);
		}
		
		public override void SetBool (string columnName, bool value)
		{
			base.SetBool (columnName, value);
		}
		
		public override void SetString (string columnName, string value)
		{
			base.SetString (columnName, value);
		}
		
		public override void SetDateTime (string columnName, DateTime value)
		{
			base.SetDateTime (columnName, value);
		}
		
		public override void SetByte (string columnName, byte value)
		{
			base.SetByte (columnName, value);
		}
		
		public override void SetSByte (string columnName, sbyte value)
		{
			base.SetSByte (columnName, value);
		}
		
		/// <summary>
		/// Int16 and UInt16 are the same types as short and ushort, so these overrides match the
		/// base signatures.
		/// </summary>
		public override void SetInt16 (string columnName, Int16 value)
		{
			base.SetInt16 (columnName, value);
		}
		
		public override void SetUInt16 (string columnName, UInt16 value)
		{
			base.SetUInt16 (columnName, value);
		}
		
		public override void SetUInt32 (string columnName, UInt32 value)
		{
			base.SetUInt32 (columnName, value);
		}
		
		public override void SetLong (string columnName, long value)
		{
			base.SetLong (columnName, value);
		}
		
		public override void SetDecimal (string columnName, decimal value)
		{
			base.SetDecimal (columnName, value);
		}
		
		public override void SetByteArray (string columnName, byte[] value)
		{
			base.SetByteArray (columnName, value);
		}
		#endregion
	}
}
