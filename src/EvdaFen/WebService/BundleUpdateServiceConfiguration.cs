/*
 * Holds one lazily created configuration Hashtable that is stored in Preferences under a single
 * key. The first read of Data loads it. Save and Load go through the main-thread dispatcher
 * because they touch Preferences.
 */
using UnityEngine;
using System.Collections;
using EvdaFen.IO;
using EvdaFen.Threading;
using EvdaFen;


namespace EvdaFen.WebService
{
	public class BundleUpdateServiceConfiguration
	{
		/// <summary>
		/// The single Preferences key under which the whole table is stored.
		/// </summary>
		private const string PrefKey = "bus_configs";
		private static BundleUpdateServiceConfiguration _instance;
		
		private Hashtable data;

		public BundleUpdateServiceConfiguration()
		{
		}

		public static BundleUpdateServiceConfiguration Instance
		{
			get{
				if(_instance == null){
					_instance = new BundleUpdateServiceConfiguration();
				}
				return _instance;
			}
		}

		public Hashtable Data
		{
			get
			{
				// Load is triggered only while data is null. After a table has been assigned,
				// later reads reuse it without reloading.
				if(data == null){
					Load();
				}
				return this.data;
			}

			set
			{
				this.data = value;
			}
		}

		public object GetValue(object key, object defaultValue = null)
		{
			// Both lookups allow Data to be null. GetValue then returns defaultValue and
			// TryGetValue returns false with a null output.
			if (this.Data != null && this.Data.ContainsKey(key)) {
				return this.Data[key];
			}
			return defaultValue;
		}

		public bool TryGetValue(object key, out object output)
		{
			if (this.Data != null && this.Data.ContainsKey(key)) {
				output = this.Data[key];
				return true;
			}
			output = null;
			return false;
		}

		public void Save()
		{
			UIThreadDispatcher.Instance.ExecuteOnMainThread(()=>{
				// The whole table is written under one key and then flushed with Save.
				Preferences.Instance.SetHashtable(PrefKey, this.Data);
				Preferences.Instance.Save();	
			});
		}

		public void Load()
		{
			UIThreadDispatcher.Instance.ExecuteOnMainThread(()=>{
				this.Data = Preferences.Instance.GetHashtable(PrefKey);
			});
		}
	}
}
