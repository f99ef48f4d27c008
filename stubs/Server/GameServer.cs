// Stands in for the game's servers: the domain-model web services, the protocol batch address, bundle files and uploads over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Server
{
	/// <summary>
	/// Addresses:
	///   GET  /                                   {"status":"success","data":{"server_time":...}}
	///   POST /datamodel/{model}/{action}         form fields in, {"status","message","data"} out
	///   POST /protocol                           {"requests":[{id,type,data}]} in, {"status","children":[...]} out
	///   GET  /bundles/{file}                     a file of the bundles folder; "X.zip" of a folder X is zipped on the fly
	///   GET  /uploads/{file}                     a file stored by the file uploader
	/// A find answer's data is {"header":[columns],"rows":[[values]]}. What is stored lives in
	/// memory; uploads also go to the data folder when one is given.
	/// Given a content folder (the game's *.sql), the server also serves "Content.zip": each X.sql
	/// run into a fresh X.db. The game needs it to start, so the latest-version answer marks it
	/// initial, ahead of the bundles folder's.
	/// </summary>
	public class GameServer
	{
		private HttpListener listener;
		private Thread thread;
		private readonly DomainModels models;

		public string BundlesFolder { get; private set; }
		public string DataFolder { get; private set; }
		public string ContentFolder { get; private set; }
		private Bundle content;
		private string contentStamp;
		public int Port { get; private set; }

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		public GameServer(string bundlesFolder = null, string dataFolder = null, string contentFolder = null)
		{
			BundlesFolder = bundlesFolder;
			DataFolder = dataFolder;
			ContentFolder = contentFolder;
			models = new DomainModels(this);
		}

		/// <summary>
		/// Starts answering on 127.0.0.1; port 0 takes a free port. Returns the port.
		/// </summary>
		public int Start(int port = 0)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					listener.Start();
					Port = p;
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt > 10)
					{
						throw;
					}
				}
			}
			thread = new Thread(Listen) { IsBackground = true, Name = "Server" };
			thread.Start();
			return Port;
		}

		public void Stop()
		{
			if (listener == null)
			{
				return;
			}
			listener.Stop();
			listener.Close();
			listener = null;
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Listen()
		{
			HttpListener l = listener;
			while (l.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.Trim('/');
			string[] parts = path.Split('/');
			try
			{
				if (path == "")
				{
					Json(context, 200, DomainModels.Success(new Dictionary<string, object> { { "server_time", DomainModels.Now() } }));
				}
				else if (parts[0] == "datamodel" && parts.Length == 3 && request.HttpMethod == "POST")
				{
					Dictionary<string, string> form = ReadForm(request);
					object answer;
					int status = models.Call(parts[1], parts[2], form, out answer);
					Json(context, status, answer);
				}
				else if (parts[0] == "protocol" && request.HttpMethod == "POST")
				{
					string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
					string cookie = request.Cookies["PHPSESSID"] != null ? request.Cookies["PHPSESSID"].Value : null;
					string setSession;
					object answer = models.Protocol(body, cookie, out setSession);
					if (setSession != null)
					{
						context.Response.AppendHeader("Set-Cookie", "PHPSESSID=" + setSession + "; path=/");
					}
					Json(context, 200, answer);
				}
				else if (parts[0] == "bundles" && parts.Length >= 2 && request.HttpMethod == "GET")
				{
					byte[] file = BundleFile(string.Join("/", parts, 1, parts.Length - 1));
					Bytes(context, file);
				}
				else if (parts[0] == "uploads" && parts.Length == 2 && request.HttpMethod == "GET")
				{
					Bytes(context, models.UploadedFile(Uri.UnescapeDataString(parts[1])));
				}
				else
				{
					Json(context, 404, DomainModels.Failure("No such address: " + request.HttpMethod + " /" + path));
				}
			}
			catch (Exception e)
			{
				try
				{
					Json(context, 500, DomainModels.Failure(e.GetType().Name + ": " + e.Message));
				}
				catch (Exception)
				{
				}
			}
		}

		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int equal = pair.IndexOf('=');
				string name = WebUtility.UrlDecode(equal < 0 ? pair : pair.Substring(0, equal));
				string value = equal < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equal + 1));
				form[name] = value;
			}
			return form;
		}

		private static void Json(HttpListenerContext context, int status, object answer)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private static void Bytes(HttpListenerContext context, byte[] bytes)
		{
			if (bytes == null)
			{
				Json(context, 404, DomainModels.Failure("No such file"));
				return;
			}
			context.Response.StatusCode = 200;
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>
		/// The bundles the folder holds: each file, and each sub-folder X as "X.zip" (when no file
		/// of that name exists). Sorted by file name.
		/// </summary>
		public List<Bundle> Bundles()
		{
			List<Bundle> bundles = new List<Bundle>();
			Bundle contentBundle = Content();
			if (contentBundle != null)
			{
				bundles.Add(contentBundle);
			}
			if (BundlesFolder == null || !Directory.Exists(BundlesFolder))
			{
				return bundles;
			}
			foreach (string file in Directory.GetFiles(BundlesFolder))
			{
				bundles.Add(new Bundle(Path.GetFileName(file), File.ReadAllBytes(file)));
			}
			foreach (string folder in Directory.GetDirectories(BundlesFolder))
			{
				string name = Path.GetFileName(folder) + ".zip";
				if (!bundles.Exists(b => b.FileName == name))
				{
					bundles.Add(new Bundle(name, Zip(folder)));
				}
			}
			bundles.Sort((a, b) => a.Initial != b.Initial ? (a.Initial ? -1 : 1) : string.CompareOrdinal(a.FileName, b.FileName));
			return bundles;
		}

		/// <summary>
		/// "Content.zip" built from the content folder's SQL, again only when the SQL changed.
		/// </summary>
		private Bundle Content()
		{
			if (ContentFolder == null || !Directory.Exists(ContentFolder))
			{
				return null;
			}
			string[] sqlFiles = Directory.GetFiles(ContentFolder, "*.sql");
			Array.Sort(sqlFiles, StringComparer.Ordinal);
			string stamp = string.Join(";", Array.ConvertAll(sqlFiles, f => f + ":" + File.GetLastWriteTimeUtc(f).Ticks));
			lock (this)
			{
				if (content == null || contentStamp != stamp)
				{
					string folder = Path.Combine(Path.GetTempPath(), "server-content-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(folder);
					try
					{
						foreach (string sql in sqlFiles)
						{
							Database(sql, Path.Combine(folder, Path.GetFileNameWithoutExtension(sql) + ".db"));
						}
						content = new Bundle("Content.zip", Zip(folder)) { Initial = true, Priority = 10 };
						contentStamp = stamp;
					}
					finally
					{
						Directory.Delete(folder, true);
					}
				}
				return content;
			}
		}

		/// <summary>
		/// Runs the SQL text into a new SQLite database file.
		/// </summary>
		private static void Database(string sqlFile, string dbFile)
		{
			using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dbFile, Pooling = false }.ToString()))
			{
				connection.Open();
				using (SqliteTransaction transaction = connection.BeginTransaction())
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.Transaction = transaction;
					command.CommandText = File.ReadAllText(sqlFile);
					command.ExecuteNonQuery();
					transaction.Commit();
				}
			}
		}

		private byte[] BundleFile(string fileName)
		{
			Bundle bundle = Bundles().Find(b => b.FileName == fileName);
			return bundle == null ? null : bundle.Bytes;
		}

		/// <summary>
		/// Zips a folder with fixed entry times, so the same content gives the same bytes.
		/// </summary>
		private static byte[] Zip(string folder)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
					Array.Sort(files, StringComparer.Ordinal);
					foreach (string file in files)
					{
						ZipArchiveEntry entry = zip.CreateEntry(Path.GetRelativePath(folder, file).Replace('\\', '/'));
						entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
						using (Stream s = entry.Open())
						{
							byte[] bytes = File.ReadAllBytes(file);
							s.Write(bytes, 0, bytes.Length);
						}
					}
				}
				return stream.ToArray();
			}
		}

		public class Bundle
		{
			public string FileName;
			public byte[] Bytes;
			public string Md5;
			/// <summary>
			/// Whether the game needs it to start; higher priority is downloaded first.
			/// </summary>
			public bool Initial;
			public int Priority;

			public Bundle(string fileName, byte[] bytes)
			{
				FileName = fileName;
				Bytes = bytes;
				Md5 = DomainModels.Md5(bytes);
			}

			public string Name
			{
				get { return Path.GetFileNameWithoutExtension(FileName); }
			}
		}
	}
}
