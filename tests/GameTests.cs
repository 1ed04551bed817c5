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
	}
}
