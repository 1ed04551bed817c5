using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Calterex;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class SoloGameTests
	{
		// From the mode menu to a running solo game of a player who has never played: the help
		// overlay first, its close button shown from the last page.
		private const string ToGame =
			"tap 284 374\nwait 60\n" +		// mode button 1: solo play; the help overlay
			"tap 548 34\nwait 20\ntap 548 34\nwait 20\ntap 548 34\nwait 20\ntap 548 34\nwait 30\n" +	// the right arrow four times: the last page
			"tap 786 76\nwait 300\n";		// close: ReadyToPlay, then the game

		// Three stock stones flicked up, into columns 1, 3 and 5.
		private const string Flicks =
			"press 709 436\nwait 2\nrelease 709 436\nwait 15\n" +
			"press 709 314\nwait 2\nrelease 709 314\nwait 15\n" +
			"press 709 191\nwait 2\nrelease 709 191\nwait 15\n";

		// A game over comes at no fixed frame, so the script repeats its taps; once the server logs
		// the request cmd, the run goes on with a script of 150 frames and quits.
		private static CalterexActivity RunUntil(Process server, string entry, string script, string cmd)
		{
			string end = Path.Combine(Host.Root, "run/test", Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(end, "wait 150\nquit\n");
			server.OutputDataReceived += (sender, e) => {
				if (e.Data != null && e.Data.StartsWith(cmd + " ")) Environment.SetEnvironmentVariable("PSM_SCRIPT", end);
			};
			return Host.Run(script, "en-US", entry);
		}

		private static string Repeat(string steps, int times)
		{
			return string.Concat(Enumerable.Repeat(steps, times));
		}

		[Fact]
		public void ASoloGameEndsInGameOverAndTheResultPostsTheScore()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = RunUntil(server, entry, Host.ToModeMenu + ToGame + Flicks +
					Repeat("tap 565 162\nwait 50\n" +	// the continue dialog at game over: NO
						"tap 676 438\nwait 50\n", 300) +	// the result: back to the mode menu; PostScore
					"quit\n", "0032");
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.True(game.SaveData().GetFirstPlay());
				Assert.Equal(1, game.SaveData().GetPlayCount());
				Assert.True(game.SaveData().GetHiLevel() >= 1);
				Assert.Equal(game.SaveData().GetHiScore(), game.SaveData().GetAverageScore());
				Assert.Equal(1, game.SaveData().GetHighScoreRank());	// the server's rank, sent back by PostScore
				Assert.Equal(3, game.SaveData().GetContinueKabu());
			}
		}

		[Fact]
		public void ContinuingAfterGameOverSpendsAContinueKabuAndPlaysOn()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = RunUntil(server, entry, Host.ToModeMenu + ToGame +
					Repeat("tap 565 382\nwait 50\n", 600) +	// the continue dialog at game over: YES
					"quit\n", "0034");
				server.Kill();

				Assert.IsType<SceneGame>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(CalterexTypes.DIALOG_CONTINUE));
				Assert.Null(game.SceneManager().SubScene(CalterexTypes.SCENE_RESULT));
				Assert.Equal(2, game.SaveData().GetContinueKabu());
				Assert.Equal(1, game.SaveData().GetPlayCount());
				Assert.Equal(0, game.SaveData().GetHighScoreRank());	// no score posted: the game goes on
			}
		}

		[Fact]
		public void GivingUpFromThePauseMenuPostsTheScoreAndReturnsToTheModeMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + ToGame +
					"tap 93 484\nwait 30\n" +		// the pause button: back to the menu?
					"tap 545 384\nwait 150\n" +		// YES: PostScore, the mode menu
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal(1, game.SaveData().GetPlayCount());
				Assert.Equal(1, game.SaveData().GetHiLevel());
				Assert.Equal(1, game.SaveData().GetHighScoreRank());	// the server's rank, sent back by PostScore
			}
		}

		[Fact]
		public void TheRankingShowsAnotherPlayersRoom()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				Host.Run(Host.ToModeMenu + "quit\n", "en-US", entry);	// Alice registers
				Host.NewPlayer();
				var game = Host.Run(Host.ToModeMenu.Replace("text Alice", "text Bob") +
					"tap 438 459\nwait 100\n" +		// mode button 3: the high-score ranking, empty while nobody has played
					"tap 726 76\nwait 100\n" +		// the toggle: the battle ranking, Alice first
					"tap 378 56\nwait 100\n" +		// Alice's info icon: UserInfo, her room in the labo strip
					"tap 140 484\nwait 100\n" +		// back: the mode menu
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Equal("Bob", game.SaveData().GetUsername());
				Assert.NotNull(game.Data().LaboOpp.GetAvatarKabu());	// loaded only to show another player's room
			}
		}
	}
}
