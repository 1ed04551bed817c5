using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Calterex;
using Sce.PlayStation.Core.Environment;

namespace Tests
{
	/// <summary>
	/// Runs the game as the start command does: /Application is Calterex, /Documents and /Temp are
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
			Directory.CreateDirectory(Path.Combine(Root, "run/test/Documents"));
			Directory.CreateDirectory(Path.Combine(Root, "run/test/Temp"));
			Link("/Application", Path.Combine(Root, "Calterex"));
			Link("/Documents", Path.Combine(Root, "run/test/Documents"));
			Link("/Temp", Path.Combine(Root, "run/test/Temp"));
		}

		private static void Link(string path, string target)
		{
			File.Delete(path);
			Directory.CreateSymbolicLink(path, target);
		}

		/// <summary>
		/// A new player: the game's save data and downloads go.
		/// </summary>
		public static void NewPlayer()
		{
			foreach (string file in Directory.GetFiles(Path.Combine(Root, "run/test/Documents")))
			{
				File.Delete(file);
			}
		}

		/// <summary>
		/// The game-server stand-in, stopped when disposed.
		/// </summary>
		public class Server : Process
		{
			protected override void Dispose(bool disposing)
			{
				try
				{
					Kill();
				}
				catch (InvalidOperationException)
				{
				}
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Starts the game-server stand-in on a free port of this machine, as the start command does,
		/// for a new player (a new server knows nobody); hands back its entry address. A setting of the
		/// server (an environment variable, see README) may be given with its value.
		/// </summary>
		public static Server StartServer(out string entry, string setting = null, string value = null)
		{
			NewPlayer();
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = new Server { StartInfo = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/GameServer/bin/Debug/net10.0/GameServer.dll") + " " + port) { RedirectStandardOutput = true } };
			if (setting != null)
			{
				server.StartInfo.Environment[setting] = value;
			}
			var listening = new System.Threading.ManualResetEventSlim();
			server.OutputDataReceived += (sender, e) => listening.Set();
			server.Start();
			server.BeginOutputReadLine();
			listening.Wait(30000);
			entry = "http://127.0.0.1:" + port + "/portal/entry.php";
			return server;
		}

		/// <summary>
		/// A field of one of the game's objects (the scenes keep their widgets private).
		/// </summary>
		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		private static string Write(string script)
		{
			string path = Path.Combine(Root, "run/test", Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, script);
			return path;
		}

		/// <summary>
		/// Runs the game from its start until the script's quit, and hands back the activity.
		/// </summary>
		public static CalterexActivity Run(string script, string language = "en-US", string server = null)
		{
			return Run(script, null, null, server, language);
		}

		/// <summary>
		/// Runs the game in two parts: at the first script's quit between is called with the game, and
		/// the same run carries on with the second script until its quit (a test can't wait 24 h, nor
		/// change the server in the middle of a script).
		/// </summary>
		public static CalterexActivity Run(string script, Action<CalterexActivity> between, string second, string server, string language = "en-US")
		{
			Environment.SetEnvironmentVariable("PSM_SCRIPT", Write(script));
			Environment.SetEnvironmentVariable("PSM_LANGUAGE", language);
			Environment.SetEnvironmentVariable("CALTEREX_SERVERURL", server ?? "http://127.0.0.1:9/portal/entry.php");
			// The device starts the app in a new process; here the game's static network state of an
			// earlier run goes first.
			foreach (string name in new[] { "internalAPIURL", "internalINAPPURL", "m_Connect", "m_args" })
			{
				typeof(Network).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
			var game = new CalterexActivity();
			SystemEvents.Quit = () =>
			{
				if (between == null)
				{
					throw new ScriptEnd();
				}
				between(game);
				between = null;
				Environment.SetEnvironmentVariable("PSM_SCRIPT", Write(second));
			};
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
