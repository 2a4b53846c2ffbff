using System;
using System.IO;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.user;
using TMPro;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>The tests that drive the engine stand-in share its static state: none run in parallel.</summary>
	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	/// <summary>
	/// Base of the tests that run the game on the engine stand-in: a data folder of the test's own,
	/// the game started through the host, the host's commands, and a fresh engine afterwards.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string dataFolder;

		protected EngineTest()
		{
			dataFolder = Path.Combine(Path.GetTempPath(), "QuateVia" + GetType().Name + "_" + Guid.NewGuid().ToString("N"));
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			EngineHost.LogWriter = Console.Error;
			Commands.Output = Console.Out;
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
		}

		/// <summary>Starts the game through the host in the test's data folder; the game's log goes
		/// to log, or nowhere.</summary>
		protected void StartHost(HostOptions options, TextWriter log = null)
		{
			options.DataFolder = dataFolder;
			Commands.Output = TextWriter.Null;
			Scenes.Setup(options);
			EngineHost.LogWriter = log ?? TextWriter.Null;
			Scenes.Start();
		}

		/// <summary>Runs host commands; each must have acted.</summary>
		internal static void Run(params string[] lines)
		{
			foreach (string line in lines)
			{
				StringWriter output = new StringWriter();
				Commands.Output = output;
				Assert.True(Commands.Run(line));
				Assert.DoesNotContain("cannot ", output.ToString());
				Assert.DoesNotContain("bad argument", output.ToString());
			}
		}

		/// <summary>Saves the players and adds them to the current user's default group.</summary>
		protected static void SaveInDefaultGroup(params Player[] players)
		{
			PlayerGroup all = UserHandler.Instance.CurrentUser.LoadDefaultGroup();
			foreach (Player player in players)
			{
				PlayerHandler.SavePlayerToDisk(player);
				all.AddPlayer(player);
			}
			all.SaveToFile();
		}

		internal static GameObject Find(string path)
		{
			GameObject g = Commands.Find(path);
			Assert.True(g != null, "no object " + path);
			return g;
		}

		internal static bool Shown(string path)
		{
			GameObject g = Commands.Find(path);
			return g != null && g.activeInHierarchy;
		}

		internal static T Get<T>(string path) => Find(path).GetComponent<T>();

		internal static string Text(string path) => Get<TMP_Text>(path).text;
	}
}
