using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Calterex;
using Sce.PlayStation.Core.Environment;

namespace Tests
{
	/// <summary>
	/// Runs the game as the start command does: /Application is 002_Calterex, /Documents and /Temp are
	/// writable folders under run/ (git ignores it), input comes from a script.
	/// </summary>
	public static class Host
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

		private class ScriptEnd : Exception
		{
		}

		static Host()
		{
			string documents = Path.Combine(Root, "run/test/Documents");
			if (Directory.Exists(documents))
			{
				Directory.Delete(documents, true);
			}
			Directory.CreateDirectory(documents);
			Directory.CreateDirectory(Path.Combine(Root, "run/test/Temp"));
			Link("/Application", Path.Combine(Root, "002_Calterex"));
			Link("/Documents", documents);
			Link("/Temp", Path.Combine(Root, "run/test/Temp"));
			SystemEvents.Quit = () => { throw new ScriptEnd(); };
		}

		private static void Link(string path, string target)
		{
			if (Directory.Exists(path) || File.Exists(path))
			{
				Directory.Delete(path);
			}
			Directory.CreateSymbolicLink(path, target);
		}

		/// <summary>
		/// Starts the game-server stand-in on a free port of this machine, as the start command does;
		/// hands back its entry address. Dispose the process to stop it.
		/// </summary>
		public static Process StartServer(out string entry)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll") + " " + port) { RedirectStandardOutput = true });
			server.StandardOutput.ReadLine();
			entry = "http://127.0.0.1:" + port + "/portal/entry.php";
			return server;
		}

		/// <summary>
		/// Runs the game from its start until the script's quit, and hands back the activity.
		/// </summary>
		public static CalterexActivity Run(string script, string language = "en-US", string server = null)
		{
			string path = Path.Combine(Root, "run/test", Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, script);
			Environment.SetEnvironmentVariable("PSM_SCRIPT", path);
			Environment.SetEnvironmentVariable("PSM_LANGUAGE", language);
			Environment.SetEnvironmentVariable("CALTEREX_SERVERURL", server ?? "http://127.0.0.1:9/portal/entry.php");
			var game = new CalterexActivity();
			try
			{
				game.Run();
			}
			catch (ScriptEnd)
			{
			}
			return game;
		}
	}
}
