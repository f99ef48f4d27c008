using System;
using System.Collections.Generic;
using System.IO;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.Diagnostics;
using EvdaFen.IO;
using Microsoft.Data.Sqlite;

namespace Tests
{
    /// <summary>
    /// A new player's save (user.sql) with the content (app.sql) beside it, in a data folder of its
    /// own; Connect opens and upgrades it as the game connects it.
    /// </summary>
    public sealed class NewSave : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "new-save-" + Guid.NewGuid().ToString("N"));
        readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");
        public readonly Database Database = new Database { From = LoadDatabaseFrom.StreamingAssets, Name = "user.db", AttachmentNames = new[] { "app.db" } };

        public NewSave()
        {
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
            if (!ApplicationDetails.Has(ApplicationDetails.CurrentSkin))
            {
                ApplicationDetails.Add(ApplicationDetails.CurrentSkin, new ApplicationDetails { ApplicationVersion = "1.60" });
            }
            StoragePath.Instantiate(ApplicationDetails.CurrentDetails);
            ContentFiles.Load(Path.Combine(StoragePath.Instance.GetStreamingAssetsPath(), "app.db"), "app.sql");
            ContentFiles.Load(StoragePath.Instance.GetSecureDocumentPath("user.db"), "user.sql");
        }

        /// <summary>
        /// Opens and upgrades the save and registers the database, once the IoC container is up.
        /// </summary>
        public void Connect()
        {
            Database.Connected += connection => IDataAccessObjectExtensionMethods.Connection = connection;
            Database.Connect();
            Database.Upgrade(new List<int> { 1, 60 });
            Mvx.RegisterSingleton(Database);
        }

        public void Dispose()
        {
            Database.Disconnect();
            SqliteConnection.ClearAllPools();
            MvxSingleton.ClearAllSingletons();
            Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The statistics' event log of a test that reads none of them.
    /// </summary>
    public class NoEvents : IEventLoggable
    {
        public bool IsThreadable { get { return true; } }
        public void LogEvent(string eventName, Dictionary<string, object> parameters) { }
    }
}
