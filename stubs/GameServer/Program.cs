// STAND-IN for the game's online server (and its sign-in): not the real server. See StandInServer.cs.
using System;
using System.Threading;

namespace QuateVia.GameServerStandIn
{
	public static class Program
	{
		/// <summary>
		/// dotnet run --project stubs/GameServer -- --port N   (listens on http://127.0.0.1:N/ until killed)
		/// </summary>
		public static void Main(string[] args)
		{
			int index = Array.IndexOf(args, "--port");
			int port = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : 8642;
			StandInServer server = StandInServer.Start(port);
			Console.WriteLine("stand-in game server listening on http://127.0.0.1:" + server.Port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
