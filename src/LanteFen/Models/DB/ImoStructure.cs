using System;

using EvdaFen.Data;

using SQLite;
#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
using SQLite.Extensions;
#endif

namespace LanteFen.Models.DB
{
  public class ImoStructure : Structure
  {
    #region IDataAccessObject Implementation

    public override void SetInt(string columnName, int value)
    {
      base.SetInt(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetFloat(string columnName, float value)
    {
      base.SetFloat(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetDouble(string columnName, double value)
    {
      base.SetDouble(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetBool(string columnName, bool value)
    {
      base.SetBool(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetString(string columnName, string value)
    {
      base.SetString(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetDateTime(string columnName, DateTime value)
    {
      base.SetDateTime(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetByte(string columnName, byte value)
    {
      base.SetByte(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetSByte(string columnName, sbyte value)
    {
      base.SetSByte(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetInt16(string columnName, short value)
    {
      base.SetInt16(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetUInt16(string columnName, ushort value)
    {
      base.SetUInt16(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetUInt32(string columnName, uint value)
    {
      base.SetUInt32(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetLong(string columnName, long value)
    {
      base.SetLong(columnName, value);
      switch (columnName)
			{
			}
		}


    public override void SetDecimal(string columnName, decimal value)
    {
      base.SetDecimal(columnName, value);
      switch (columnName)
			{
			}
		}

    public override void SetByteArray(string columnName, byte[] value)
    {
      base.SetByteArray(columnName, value);
      switch (columnName)
			{
			}
		}
    #endregion
  }
}
