// Stand-ins for the game's servers, one program: `dotnet run --project stubs/Servers -- <server> <args>`.
//   storage <port> <folder>   the storage host the game fetches files from (its balancing file), see StorageServer.cs
//   backend <port> [seed.json]  the game's backend (device registration, user data; seed e.g. backend.json), see BackendServer.cs
using System;
using System.Threading;

namespace StandInServers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			IDisposable server = null;
			if (args.Length == 3 && args[0] == "storage") server = StorageServer.Start(int.Parse(args[1]), args[2]);
			if ((args.Length == 2 || args.Length == 3) && args[0] == "backend")
				server = BackendServer.Start(int.Parse(args[1]), args.Length == 3 ? System.IO.File.ReadAllText(args[2]) : null, out _);
			if (server == null)
			{
				Console.Error.WriteLine("usage: Servers storage <port> <folder> | backend <port> [seed.json]");
				return 2;
			}
			Console.WriteLine(args[0] + " stand-in on http://127.0.0.1:" + args[1] + "/ (Ctrl+C ends it)");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
