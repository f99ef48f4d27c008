/*
 * Describes one row of the vehicle table and can be filled in two ways: through the SQLite mapping
 * attributes on its properties, or by a caller passing a property name and a typed value to the
 * IDataSetter methods. Each Set method switches on that name and assigns the matching property,
 * ignoring names it does not list without any error. Only SetInt and SetString have cases, so only
 * the int and string properties can be set that way.
 */
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	[Table("vehicle")]
	public class Vehicle : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// Three vehicle names exposed as constants; no property in this class is compared against
		/// them.
		/// </summary>
		public const string Boat = "Boat";
		public const string Seaplane = "Seaplane";
		public const string OrderBoat = "OrderBoat";

		#region IDataAccessObject implementation
		
		/// <summary>
		/// Matches property names, not database column names: SetInt("Tier", 3) sets Tier to 3,
		/// while SetInt("tier", 3) matches no case and changes nothing. Because the method is
		/// virtual, a subclass can add cases.
		/// </summary>
		public virtual void SetInt (string columnName, int value)
		{
			switch (columnName)
			{			
			case "VehicleId":
				this.VehicleId = value;
				break;			
			case "Tier":
				this.Tier = value;
				break;			
			case "SpawnPeriod":
				this.SpawnPeriod = value;
				break;			
			case "TweenInPeriod":
				this.TweenInPeriod = value;
				break;			
			case "StayPeriod":
				this.StayPeriod = value;
				break;			
			case "TweenOutPeriod":
				this.TweenOutPeriod = value;
				break;			
			case "RushGem":
				this.RushGem = value;
				break;			
			case "UnlockLevel":
				this.UnlockLevel = value;
				break;			
			}
		}
		
		/// <summary>
		/// No cases: every call leaves the object unchanged whatever the name, and the same holds
		/// for each empty Set method below.
		/// </summary>
		public virtual void SetFloat (string columnName, float value)
		{
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetDouble (string columnName, double value)
		{
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetBool (string columnName, bool value)
		{
			switch (columnName)
			{			
			}
		}
		
		/// <summary>
		/// Sets the five string properties; a null value is stored as given.
		/// </summary>
		public virtual void SetString (string columnName, string value)
		{
			switch (columnName)
			{			
			case "VehicleName":
				this.VehicleName = value;
				break;			
			case "VehicleSpriteName":
				this.VehicleSpriteName = value;
				break;			
			case "BundleName":
				this.BundleName = value;
				break;			
			case "ResourcePath":
				this.ResourcePath = value;
				break;			
			case "IconPath":
				this.IconPath = value;
				break;			
			}
		}

		public virtual void SetDateTime (string columnName, System.DateTime value)
		{

			switch (columnName)
			{			
			}
		}
		
		public virtual void SetByte (string columnName, byte value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetSByte (string columnName, sbyte value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetInt16 (string columnName, System.Int16 value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetUInt16 (string columnName, System.UInt16 value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetUInt32 (string columnName, System.UInt32 value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetLong (string columnName, long value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetDecimal (string columnName, decimal value)
		{
			
			switch (columnName)
			{			
			}
		}
		
		public virtual void SetByteArray (string columnName, byte[] value)
		{
			
			switch (columnName)
			{			
			}
		}

		#endregion

		/// <summary>
		/// The only key; AutoIncrement lets the database assign it on insert, and
		/// SetInt("VehicleId", ...) can also overwrite it.
		/// </summary>
		[Column ("vehicle_id")]
		[AutoIncrement,PrimaryKey]
		public int VehicleId
		{
			get;
			set;
		}

		[Column("vehicle_name")]
		public string VehicleName
		{
			get;
			set;
		}

		[Column("tier")]
		public int Tier
		{
			get;
			set;
		}

		[Column("spawn_period")]
		public int SpawnPeriod
		{
			get;
			set;
		}

		[Column("tween_in_period")]
		public int TweenInPeriod
		{
			get;
			set;
		}

		[Column("stay_period")]
		public int StayPeriod
		{
			get;
			set;
		}

		[Column("tween_out_period")]
		public int TweenOutPeriod
		{
			get;
			set;
		}

		[Column("rush_gem")]
		public int RushGem
		{
			get;
			set;
		}

		[Column("vehicle_sprite_name")]
		public string VehicleSpriteName
		{
			get;
			set;
		}

		[Column("bundle_name")]
		public string BundleName
		{
			get;
			set;
		}

		[Column("resource_path")]
		public string ResourcePath
		{
			get;
			set;
		}

		[Column ("icon_path")]
		public string IconPath 
		{
			get;
			set;
		}

		[Column("unlock_level")]
		public int UnlockLevel
		{
			get;
			set;
		}
	}
}
