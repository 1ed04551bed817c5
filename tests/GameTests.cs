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
				var game = Host.Run(Host.ToModeMenu + "quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal("Alice", game.SaveData().GetUsername());
				Assert.False(string.IsNullOrEmpty(game.SaveData().GetUserID()));
			}
		}
	}
}
