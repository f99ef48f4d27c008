/*
 * Extends Structure with two extra int columns, RemovePeriod and RemoveEnergy, and uses the same
 * name-based setter scheme as the other row classes. SetInt hands every value to Structure first
 * and then checks for its own two names. Every other typed setter just forwards to Structure, so
 * only SetInt adds behaviour of its own.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	public class Obstacle : Structure, IDataAccessObject, IDataSetter, IRemovable
	{
        [Column("remove_period")]
        public int RemovePeriod { get; set; }

        [Column("remove_energy")]
        public int RemoveEnergy { get; set; }

        public override void SetInt(string columnName, int value)
		{
			// Calling Structure first lets one SetInt call fill either a Structure property or one
			// of the two below; a name that neither matches is ignored in both places.
			base.SetInt(columnName, value);
            switch(columnName)
            {
                case "RemovePeriod":
                    this.RemovePeriod = (int)value;
                    break;
                case "RemoveEnergy":
                    this.RemoveEnergy = (int)value;
                    break;
            }
		}
        /// <summary>
        /// This override and the ones after it only pass the value through, so for every type
        /// except int Obstacle loads values exactly as Structure does.
        /// </summary>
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
