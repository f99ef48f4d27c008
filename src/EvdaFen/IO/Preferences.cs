/*
 * Keeps a table of settings loaded from a JSON file in the secure documents and read and written
 * through typed getters and setters. Every access locks the table, and nothing reaches the disk
 * until Save encodes the whole table and overwrites the file. Instantiate must run before Instance
 * is used. If the file is missing, or its content does not decode to an object, the table starts
 * empty.
 */
using System;
using System.Collections;
using System.IO;

namespace EvdaFen.IO
{
	/// <summary>
	/// The application's saved settings: a table of values kept as JSON in the secure documents.
	/// Changes stay in memory until Save writes them.
	/// </summary>
	public class Preferences
	{
		/// <summary>
		/// Null until Instantiate has run.
		/// </summary>
		public static Preferences Instance { get; private set; }

		public static void Instantiate(StoragePath storagePath, ApplicationDetails details)
		{
			Instance = new Preferences(storagePath.GetSecureDocumentPath("preferences.json"));
		}

		private readonly string filePath;
		private Hashtable values;

		private Preferences(string filePath)
		{
			this.filePath = filePath;
			values = null;
			if (File.Exists(filePath))
			{
				// A file whose JSON is not an object yields null here, and the check below
				// replaces it with an empty table.
				values = MiniJSON.jsonDecode(File.ReadAllText(filePath)) as Hashtable;
			}
			if (values == null)
			{
				values = new Hashtable();
			}
		}

		public bool HasKey(string key)
		{
			// The table is never replaced after construction, and DeleteAll clears it in place, so
			// every lock uses the same monitor.
			lock (values)
			{
				return values.ContainsKey(key);
			}
		}

		private object Get(string key)
		{
			lock (values)
			{
				return values[key];
			}
		}

		private void Set(string key, object value)
		{
			lock (values)
			{
				values[key] = value;
			}
		}

		public int GetInt(string key, int defaultValue = 0)
		{
			object value = Get(key);
			// A stored null and a missing key both give the default. Convert also accepts values
			// that are not boxed as int; for example, a stored 2.7f read here gives 3.
			return value == null ? defaultValue : Convert.ToInt32(value);
		}

		public void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public float GetFloat(string key, float defaultValue = 0f)
		{
			object value = Get(key);
			return value == null ? defaultValue : Convert.ToSingle(value);
		}

		public void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public string GetString(string key, string defaultValue = "")
		{
			object value = Get(key);
			// Whatever is stored is returned through ToString, so a stored int 5 gives "5".
			return value == null ? defaultValue : value.ToString();
		}

		public void SetString(string key, string value)
		{
			Set(key, value);
		}

		/// <summary>
		/// Null when the key is not set.
		/// </summary>
		public Hashtable GetHashtable(string key)
		{
			return Get(key) as Hashtable;
		}

		public void SetHashtable(string key, Hashtable value)
		{
			Set(key, value);
		}

		public void DeleteAll()
		{
			lock (values)
			{
				values.Clear();
			}
		}

		public void Save()
		{
			string json;
			lock (values)
			{
				// Only the encoding runs under the lock; the file write happens after the lock is
				// released.
				json = MiniJSON.jsonEncode(values);
			}
			File.WriteAllText(filePath, json);
		}
	}
}
