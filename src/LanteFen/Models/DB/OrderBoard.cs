/*
 * Declares OrderBoard as a Structure that also implements IEditable, with no properties of its
 * own. Every typed setter override forwards its arguments unchanged to the matching Structure
 * method. As a result, an OrderBoard loads exactly the values that Structure accepts and ignores
 * the same names that Structure ignores. Obstacle shows how a subclass adds handling of its own:
 * it calls the base method first and then matches its own names.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using global::System;

	public class OrderBoard : Structure, IDataAccessObject, IDataSetter, IEditable
	{
        /// <summary>
        /// Each override here, this one included, only calls the Structure version with the same
        /// arguments.
        /// </summary>
        public override void SetInt(string columnName, int value)
		{
			base.SetInt(columnName, value);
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
        public override void SetString(string columnName, string value)
        {
            base.SetString(columnName, value);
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
