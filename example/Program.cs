// The host: plays Unity's part for the game's scripts on the engine stand-in. It builds the scenes
// and prefabs (Scenes, Prefabs), starts the game's own start class and reads UI commands from
// standard input (Commands). Written for this project.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace QuateVia.Host
{
	/// <summary>
	/// The command-line options. Edition, data folder, server URL and account override the launch
	/// settings file; the DPI is the engine's screen.
	/// </summary>
	public class HostOptions
	{
		public string Edition, DataFolder, ServerURL, Account, Password;
		public float Dpi = -1f;

		public const string Usage = "usage: dotnet run --project example -- [--edition GameID] [--data DIR] [--server http://127.0.0.1:PORT/] [--account NAME] [--password PASSWORD] [--dpi DPI]";

		public static HostOptions Parse(string[] args)
		{
			HostOptions o = new HostOptions();
			for (int i = 0; i < args.Length; i++)
			{
				if (i + 1 >= args.Length) throw new ArgumentException("missing value for " + args[i]);
				string value = args[++i];
				switch (args[i - 1])
				{
					case "--edition": o.Edition = value; break;
					case "--data": o.DataFolder = Path.GetFullPath(value); break;
					case "--server": o.ServerURL = value; break;
					case "--account": o.Account = value; break;
					case "--password": o.Password = value; break;
					case "--dpi": o.Dpi = float.Parse(value, CultureInfo.InvariantCulture); break;
					default: throw new ArgumentException("unknown option " + args[i - 1]);
				}
			}
			return o;
		}

		/// <summary>The launch settings lines the options override ("key=value"), or "" for none.</summary>
		public string LaunchSettingsLines()
		{
			StringBuilder sb = new StringBuilder();
			if (Edition != null) sb.Append("gameID=").Append(Edition).Append('\n');
			if (DataFolder != null) sb.Append("dataFolder=").Append(DataFolder).Append('\n');
			if (ServerURL != null) sb.Append("serverURL=").Append(ServerURL).Append('\n');
			if (Account != null) sb.Append("account=").Append(Account).Append('\n');
			if (Password != null) sb.Append("password=").Append(Password).Append('\n');
			return sb.ToString();
		}
	}

	/// <summary>
	/// Writes the engine's Debug lines with a "log: " prefix; an exception shows its message and
	/// the first two stack lines.
	/// </summary>
	public class LogWriter : TextWriter
	{
		readonly TextWriter output;
		public LogWriter(TextWriter output) { this.output = output; }
		public override Encoding Encoding => output.Encoding;
		public override void Write(char value) => output.Write(value);

		public override void WriteLine(string value)
		{
			string[] lines = (value ?? "").Replace("\r", "").Split('\n');
			int shown = 0;
			foreach (string line in lines)
			{
				bool stack = line.TrimStart().StartsWith("at ");
				if (stack && ++shown > 2) continue;
				output.WriteLine("log: " + line);
			}
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			HostOptions options;
			try { options = HostOptions.Parse(args); }
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine(HostOptions.Usage);
				return 2;
			}
			Commands.Output = Console.Out;
			Scenes.Setup(options);
			EngineHost.LogWriter = new LogWriter(Console.Out);
			Scenes.Start();
			Commands.AwaitServers();
			if (LaunchConfig.Instance != null)
				Console.Out.WriteLine("started edition " + LaunchConfig.Instance.gameID + ", data folder " + LaunchConfig.Instance.DataFolder);
			Commands.Report();
			Console.Out.WriteLine("ready; commands: " + Commands.Help);
			string line;
			while ((line = Console.In.ReadLine()) != null)
				if (!Commands.Run(line)) break;
			return 0;
		}
	}
}
