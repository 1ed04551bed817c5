using Calterex;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class GameTests
	{
		[Fact]
		public void StartGoesThroughLogoAndLoadingToTheTitle()
		{
			var game = Host.Run("wait 900\nquit\n");

			Assert.True(game.LoadComplete);
			Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
		}

		[Fact]
		public void NewPlayerRegistersLogsInAndReachesTheModeMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				// Layout points of the 640x960 portrait layout, as screen pixels of the turned 960x544 screen.
				var game = Host.Run(
					"wait 800\n" +
					"tap 545 274\nwait 50\n" +		// DOWNLOAD_OK: OK
					"tap 703 110\nwait 30\n" +		// the notice: close
					"tap 480 272\nwait 60\n" +		// the title: tap to start, the register dialog opens
					"text Alice\ntap 316 272\nwait 10\n" +	// the name
					"tap 566 467\nwait 10\n" +		// the first kabu icon
					"tap 858 272\nwait 150\n" +		// register; login and the login bonus follow
					"tap 545 274\nwait 50\n" +
					"tap 545 274\nwait 100\n" +		// the two bonus dialogs: OK; then the event scene
					"tap 140 484\nwait 100\n" +		// back: the mode menu
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal("Alice", game.SaveData().GetUsername());
				Assert.False(string.IsNullOrEmpty(game.SaveData().GetUserID()));
			}
		}
	}
}
