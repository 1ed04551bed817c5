using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Calterex;
using Sce.PlayStation.Core.Environment;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class BattleTests
	{
		// Mode button 2 (battle); then the close button of the battle help, shown the first time
		// only (later it falls on an empty spot of the next screen).
		private const string ToBattle = "tap 284 170\nwait 60\ntap 786 76\nwait 60\n";

		// The stand-in server's opponent joins on the second entry, and scores 90% of the player's
		// round score: the player wins (10 points), or draws (3) if no round scored.
		[Fact]
		public void OnlineBattlePlaysTheRoundsShowsTheResultAndSearchingAgainCanBeCanceled()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var log = new List<string>();
				server.OutputDataReceived += (sender, e) => { lock (log) log.Add(e.Data ?? ""); };
				object result = null;
				bool streak = true, bonus = false;
				int anime = MyLabo.ANIME_NONE;
				var game = Host.Run(Host.ToModeMenu + ToBattle +
					"wait 7200\n" +					// matching (MatchingEntry twice, MatchingReady), the rounds, the result
					"quit\n",
					g =>
					{
						result = g.SceneManager().CurrentScene();
						streak = ((SpriteObjEX[])Host.Field(result, "m_SprBonus"))[0].Visible;
						bonus = ((SpriteObjEX[])Host.Field(result, "m_SprBonus"))[1].Visible;
						anime = ((MyLabo)Host.Field(result, "m_SprOwnLabo")).GetAnime();
					},
					"tap 140 85\nwait 200\n" +		// search again: MatchingEntry
					"tap 140 484\nwait 100\n" +		// back: MatchingCancel, the mode menu
					"quit\n", entry);
				server.Kill();
				server.WaitForExit();

				Assert.IsType<SceneMatching>(result);
				Assert.False(streak);				// no winning streak: the bonus without the streak label
				Assert.True(bonus);
				Assert.NotEqual(MyLabo.ANIME_NONE, anime);
				Assert.Contains(log, l => l.StartsWith("5141 "));
				Assert.Contains(log, l => l.StartsWith("5146 ") && l.EndsWith("-> 0"));
				Assert.StartsWith("5244 ", log.FindLast(l => l.StartsWith("52")));
				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.True(game.SaveData().GetWinPoint() > 0);
				Assert.Equal(4, game.SaveData().GetBattleStock());	// 5 at the start, 1 for the match
				Assert.Equal(0, game.SaveData().GetMatchID());
			}
		}

		private static string Post(string api, string cmd, CalterexActivity g, string match)
		{
			string body = "{\"Cmd\":\"" + cmd + "\",\"Id\":\"" + g.SaveData().GetUserID() + "\",\"Key\":\"" + g.SaveData().GetOneTimePassword() + "\",\"In00\":\"" + match + "\"}";
			return new HttpClient().PostAsync(api, new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
		}

		// A new player has 5 stamina stocks; a stock costs 5 coins of the 30 a new player has.
		[Fact]
		public void WithNoStaminaLeftBuyingStaminaSavesItAndMatchingStartsAgain()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + "quit\n",
					g =>
					{
						// Spend every stock on matches called off at once: the second entry with
						// the match id forms the match, which takes a stock.
						string api = entry.Replace("portal/entry.php", "api/bt_message.php");
						for (int i = 0; i < 10; i++)
						{
							JsonElement json = JsonDocument.Parse(Post(api, "5240", g, "0")).RootElement;
							if (json.GetProperty("Cmd").GetString() != "0") break;
							Post(api, "5240", g, json.GetProperty("In01").GetString());
							Post(api, "5244", g, json.GetProperty("In01").GetString());
						}
					},
					ToBattle +						// MatchingEntry: no stamina, ShopList: buy stamina?
					"tap 545 384\nwait 30\n" +		// YES: the item dialog
					"tap 472 450\nwait 30\n" +		// the first offer: 1 for 5 coins
					"tap 545 384\nwait 30\n" +		// YES: ShopBuy
					"tap 545 274\nwait 30\n" +		// OK
					"tap 630 112\nwait 100\n" +		// close the item dialog: MatchingEntry again
					"quit\n", entry);
				server.Kill();

				Assert.IsType<SceneMatching>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1));
				Assert.Equal(1, game.SaveData().GetBattleStock());
				Assert.Equal(25, game.SaveData().GetCoin());
			}
		}
	}
}
