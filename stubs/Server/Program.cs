// Stands in for the game's servers: runs the server stand-in on 127.0.0.1 until stopped.
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		/// <summary>
		/// Arguments: [--port N] [--bundles FOLDER] [--data FOLDER] [--content FOLDER]. Port 0 (the
		/// default) takes a free one; the address is printed on the first line. The content folder
		/// holds the game's SQL (src/LanteFen/Content), served as the Content bundle.
		/// </summary>
		public static int Main(string[] args)
		{
			int port = 0;
			string bundles = null, data = null, content = null;
			for (int i = 0; i < args.Length; i++)
			{
				string next = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
				case "--port": port = int.Parse(next); i++; break;
				case "--bundles": bundles = next; i++; break;
				case "--data": data = next; i++; break;
				case "--content": content = next; i++; break;
				default:
					int p;
					if (int.TryParse(args[i], out p)) { port = p; break; }
					Console.Error.WriteLine("usage: Server [--port N] [--bundles FOLDER] [--data FOLDER] [--content FOLDER]");
					return 2;
				}
			}

			GameServer server = new GameServer(bundles, data, content);
			server.Start(port);
			Console.WriteLine("Server listening on " + server.Url);
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
