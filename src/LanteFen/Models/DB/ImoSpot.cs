using System;

using EvdaFen.Data;

using SQLite;
#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
using SQLite.Extensions;
#endif

namespace LanteFen.Models.DB
{
  [Table("imo_spot")]
  public class ImoSpot : IDataAccessObject
  {
    [PrimaryKey, AutoIncrement]
    [Column("imo_spot_id")]
    public int ImoSpotId { get; set; }

    [Column("imo_spot_name")]
    [Indexed]
    public string ImoSpotName { get; set; }
    
    [Column("position_x")]
    public float PositionX { get; set; }
    
    [Column("position_z")]
    public float PositionZ { get; set; }
    #region IDataAccessObject Implementation

    public virtual void SetInt(string columnName, int value)
    {
      switch (columnName)
			{
      case "ImoSpotId":
				this.ImoSpotId = value;
				break;
      }
		}

    public virtual void SetFloat(string columnName, float value)
    {
      switch (columnName)
			{
      case "PositionX":
                this.PositionX = value;
                break;

      case "PositionZ":
                this.PositionZ = value;
                break;
      }
		}

    public virtual void SetDouble(string columnName, double value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetBool(string columnName, bool value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetString(string columnName, string value)
    {
      switch (columnName)
			{
      case "ImoSpotName":
                this.ImoSpotName = value;
                break;
      }
		}

    public virtual void SetDateTime(string columnName, DateTime value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetByte(string columnName, byte value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetSByte(string columnName, sbyte value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetInt16(string columnName, short value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetUInt16(string columnName, ushort value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetUInt32(string columnName, uint value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetLong(string columnName, long value)
    {
      switch (columnName)
			{
			}
		}


    public virtual void SetDecimal(string columnName, decimal value)
    {
      switch (columnName)
			{
			}
		}

    public virtual void SetByteArray(string columnName, byte[] value)
    {
      switch (columnName)
			{
			}
		}
    #endregion
  }
}
