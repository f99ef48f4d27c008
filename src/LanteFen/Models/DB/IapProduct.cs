using System;

using EvdaFen.Data;

using SQLite;
#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8
using SQLite.Extensions;
#endif

namespace LanteFen.Models.DB
{
  [Table("iap_product")]
  public class IapProduct : IDataAccessObject
  {
    [AutoIncrement, PrimaryKey]
    [Column("iap_product_id")]
    public int IapProductId { get; set; }
    
    [Column("name")]
    public string Name { get; set; }
    
    [Column("sprite_name")]
    public string SpriteName { get; set; }
    
    [Column("sku")]
    public string Sku { get; set; }
    
    [Column("type")]
    [Indexed]
    public string Type { get; set; }
    
    [Column("amount")]
    public int Amount { get; set; }
    
    [Column("purchase_cost")]
    public float PurchaseCost { get; set; }
    
    [Column("bonus")]
    public string Bonus { get; set; }
    #region IDataAccessObject Implementation

    public virtual void SetInt(string columnName, int value)
    {
      switch (columnName)
			{
      case "IapProductId":
				this.IapProductId = value;
				break;

      case "Amount":
                this.Amount = value;
                break;
      }
		}

    public virtual void SetFloat(string columnName, float value)
    {
      switch (columnName)
			{
      case "PurchaseCost":
                this.PurchaseCost = value;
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
      case "Name":
                this.Name = value;
                break;

      case "SpriteName":
                this.SpriteName = value;
                break;

      case "Sku":
                this.Sku = value;
                break;

      case "Type":
                this.Type = value;
                break;

      case "Bonus":
                this.Bonus = value;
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
