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

		/// <summary>
		/// Script steps from the start to the mode menu for a new player "Alice" against a fresh server:
		/// the download's OK, the notice closed, the register dialog (name, first kabu icon), login, the
		/// two login-bonus dialogs, and back from the event scene. Taps are screen pixels of the turned
		/// 960x544 screen: the layout point (x, y) is (480 + 0.85(y - 480), 272 - 0.85(x - 320)).
		/// </summary>
		public const string ToModeMenu =
			"wait 800\n" +
			"tap 545 274\nwait 50\n" +		// DOWNLOAD_OK: OK
			"tap 703 110\nwait 30\n" +		// the notice: close
			"tap 480 272\nwait 60\n" +		// the title: tap to start, the register dialog opens
			"text Alice\ntap 316 272\nwait 10\n" +	// the name
			"tap 566 467\nwait 10\n" +		// the first kabu icon
			"tap 858 272\nwait 150\n" +		// register; login and the login bonus follow
			"tap 545 274\nwait 50\n" +
			"tap 545 274\nwait 100\n" +		// the two bonus dialogs: OK; then the event scene
			"tap 140 484\nwait 100\n";		// back: the mode menu

		private class ScriptEnd : Exception
		{
		}

		static Host()
		{
			string documents = Path.Combine(Root, "run/test/Documents");
			Directory.CreateDirectory(documents);
			foreach (string file in Directory.GetFiles(documents))
			{
				File.Delete(file);
			}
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
			var server = new Process { StartInfo = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll") + " " + port) { RedirectStandardOutput = true } };
			var listening = new System.Threading.ManualResetEventSlim();
			server.OutputDataReceived += (sender, e) => listening.Set();
			server.Start();
			server.BeginOutputReadLine();
			listening.Wait(30000);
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
