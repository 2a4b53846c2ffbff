// The host: plays Unity's part for the game's scripts on the engine stand-in.
using System;
using UnityEngine;

namespace QuateVia.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			EngineHost.Reset();
			EngineHost.RunSeconds(1f);
			Console.WriteLine("Ran " + EngineHost.FrameCount + " frames, time " + Time.realtimeSinceStartup);
			return 0;
		}
	}
}
