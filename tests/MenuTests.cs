/*
 * Drives the game with scripted lines (tap, press, release, wait and quit) against a local server
 * whose entry URL comes from Host.StartServer, then checks the open scene and sub-scenes, label
 * texts and saved data. Some runs take two scripts with a callback between them, which reads or
 * changes the game partway through the run. Scripts chain: Host.ToModeMenu and ToNews lead to the
 * screen each test starts from. Most tests kill the server once the run ends, but the link test
 * queries it first and the failed-request test kills it inside the callback.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Calterex;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class MenuTests
	{
		/// <summary>
		/// Internal so other test classes can chain it after Host.ToModeMenu; the wait lets the
		/// news menu open before the next tap.
		/// </summary>
		internal const string ToNews = "tap 590 272\nwait 60\n";		// mode button 7: news

		[Fact]
		public void TheTitleShowsTheServersNoticeBeforeLogin()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				// The run stops on the title after the notice's OK, so the asserts below still
				// find the notice as sub-scene 9.
				var game = Host.Run("wait 800\ntap 545 274\nwait 50\n" +	// DOWNLOAD_OK: OK
					"tap 480 272\nwait 30\n" +		// a tap on the title while the notice is open: no login
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
				var notice = Assert.IsType<SceneInfoSub>(game.SceneManager().SubScene(9));
				Assert.Contains("Welcome! This is the stand-in server", ((Label)Host.Field(notice, "m_UIInfomation")).Text);
				// No network-connect sub-scene proves the second tap on the title started no
				// login.
				Assert.Null(game.SceneManager().SubScene(CalterexTypes.SCENE_NETWORK_CONNECT));
			}
		}

		[Fact]
		public void EventsShowTheRunningEventsAndTheWeeklyAndMonthlyHistory()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu +
					"tap 590 459\nwait 80\n" +		// mode button 6: events (EventList)
					"tap 182 68\nwait 80\n" +		// weekly history (EventHistory 0010)
					"tap 140 484\nwait 80\n" +		// back: the events
					"tap 438 68\nwait 80\n" +		// monthly history (EventHistory 0011)
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneEventHistory>(game.SceneManager().CurrentScene());
				// After weekly, back, then monthly, only the monthly history's single row is
				// expected, so no weekly rows are left over.
				Assert.Equal(1, game.EventHistory());
				var rows = (Array)Host.Field(game.SceneManager().CurrentScene(), "m_UIHistory");
				Assert.Single(rows);
				Assert.Equal("Monthly cup 1", ((Label)Host.Field(rows.GetValue(0), "name")).Text);
			}
		}

		[Fact]
		public void NewsShowsTheNoticesAndBackGoesToTheNewsMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				string text = null;
				// The callback copies the notice text while sub-scene 9 is still open, because the
				// second script closes it.
				var game = Host.Run(Host.ToModeMenu + ToNews +
					"tap 344 400\nwait 80\n" +		// news button: the notices (Infomation)
					"quit\n",
					g => text = ((Label)Host.Field(g.SceneManager().SubScene(9), "m_UIInfomation")).Text,
					"tap 140 484\nwait 60\n" +		// back: the news menu
					"quit\n", entry);
				server.Kill();

				Assert.Contains("Welcome! This is the stand-in server", text);
				Assert.IsType<SceneNews>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(9));
			}
		}

		[Fact]
		public void SoundOptionsAreSavedAndApplied()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + ToNews +
					"tap 344 144\nwait 60\n" +		// option button
					"tap 472 162\nwait 10\n" +		// BGM off
					"tap 582 366\nwait 10\n" +		// SE on
					"quit\n",
					g =>
					{
						// Checked before leaving the options, so the change counts at once, not
						// only on exit; the second script then flips both flags.
						Assert.False(g.SaveData().GetSoundBGM());
						Assert.True(g.SaveData().GetSoundSE());
					},
					"tap 472 366\nwait 10\n" +		// BGM on
					"tap 582 162\nwait 10\n" +		// SE off
					"tap 140 484\nwait 60\n" +		// back: the news menu
					"quit\n", entry);
				server.Kill();

				Assert.IsType<SceneNews>(game.SceneManager().CurrentScene());
				Assert.True(game.SaveData().GetSoundBGM());
				Assert.False(game.SaveData().GetSoundSE());
				// A new SaveData reads save.dat back, showing the flags reached the file and not
				// just memory.
				var saved = new SaveData("save.dat", "AgEAGe", 5);
				saved.Load();
				Assert.True(saved.GetSoundBGM());
				Assert.False(saved.GetSoundSE());
				// The sound object's own flags show the options were applied to playback as well
				// as stored.
				Assert.True((bool)Host.Field(game.Sound(), "bgmFlag"));
				Assert.False((bool)Host.Field(game.Sound(), "seFlag"));
			}
		}

		[Fact]
		public void CreditsScrollAndBackGoesToTheNewsMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				// The scroll offset is read after 100 waits on the credits, before back is tapped.
				int moved = 0;
				var game = Host.Run(Host.ToModeMenu + ToNews +
					"tap 548 144\nwait 100\n" +		// credit button
					"quit\n",
					g => moved = (int)Host.Field(g.SceneManager().CurrentScene(), "m_Move"),
					"tap 140 484\nwait 60\n" +		// back: the news menu
					"quit\n", entry);
				server.Kill();

				// The offset must have moved at least 200 but not past -3250.
				Assert.InRange(moved, -3250, -200);
				Assert.IsType<SceneNews>(game.SceneManager().CurrentScene());
			}
		}

		[Fact]
		public void TheLinkButtonShowsTheAccountTransferIdAndPassword()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				string id = null, password = null;
				var game = Host.Run(Host.ToModeMenu + ToNews +
					"tap 548 400\nwait 80\n" +		// link button (DataLinkMessage, DataLinkCode)
					"quit\n",
					g =>
					{
						// Sub-scene 3 is the link screen the labels are read from.
						var link = Assert.IsType<SceneLink>(g.SceneManager().SubScene(3));
						id = ((Label)Host.Field(link, "m_UIUserID")).Text;
						password = ((Label)Host.Field(link, "m_UIPassword")).Text;
						Assert.StartsWith("Note the ID and password below.", ((Label)Host.Field(link, "m_UIAttention")).Text);
					},
					"tap 140 484\nwait 60\n" +		// back: the news menu
					"quit\n", entry);

				Assert.IsType<SceneNews>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(3));
				// The server's transfer code for this player: In00 id, In01 password.
				string body = "{\"Cmd\":\"0101\",\"Id\":\"" + game.SaveData().GetUserID() + "\",\"Key\":\"" + game.SaveData().GetOneTimePassword() + "\"}";
				string api = entry.Replace("portal/entry.php", "api/bt_message.php");
				string reply = new HttpClient().PostAsync(api, new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
				server.Kill();
				JsonElement json = JsonDocument.Parse(reply).RootElement;
				Assert.Equal(json.GetProperty("In00").GetString(), id);
				Assert.Equal(json.GetProperty("In01").GetString(), password);
			}
		}

		[Fact]
		public void HelpTurnsPagesByArrowsAndSwipeAndBackGoesToTheModeMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				// Starts at -1, so a callback that never ran fails the assert.
				int page = -1;
				var game = Host.Run(Host.ToModeMenu +
					"tap 590 85\nwait 60\n" +		// mode button 8: help
					"tap 548 34\nwait 20\n" +		// next-page arrow: page 1
					"tap 548 34\nwait 20\n" +		// next-page arrow: page 2
					"press 497 119\nwait 5\nrelease 497 416\nwait 20\n" +	// swipe to the left: page 3
					"tap 548 510\nwait 20\n" +		// previous-page arrow: page 2
					"quit\n",
					g => page = ((SceneHelpSub)g.SceneManager().SubScene(15)).Page(),
					"tap 140 484\nwait 60\n" +		// back: the mode menu
					"quit\n", entry);
				server.Kill();

				// Next twice gives 2, the swipe gives 3 and the previous arrow goes back to 2.
				Assert.Equal(2, page);
				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.Null(game.SceneManager().SubScene(15));
			}
		}

		[Fact]
		public void AfterTheLoginLimitTheModeMenuSendsThePlayerBackToTheTitle()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + "quit\n",
					g =>
					{
						// The login set its limit 24 h on; the limit is then moved to the login time.
						Assert.InRange(g.LimitTime() - g.LoginTime(), TimeSpan.FromHours(24).Ticks, TimeSpan.FromHours(24).Ticks + TimeSpan.TicksPerSecond);
						// Moving the limit back to the login time makes it already passed, so the
						// back tap in the second script runs into it without waiting a day.
						g.LimitTime(g.LoginTime());
					},
					ToNews +
					"tap 140 484\nwait 60\n" +		// back: the mode menu checks the limit; NEEDLOGIN
					"tap 545 274\nwait 60\n" +		// OK
					"quit\n", entry);
				server.Kill();

				Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
				// An empty one-time password shows the login was cleared.
				Assert.True(game.SaveData().IsOneTimePasswordEmpty());
			}
		}

		[Fact]
		public void AFailedRequestShowsTheConnectionErrorAndOkGoesToTheTitle()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				// Waiting for the exit makes sure the port is closed before the second script's
				// request.
				var game = Host.Run(Host.ToModeMenu + "quit\n",
					g => { server.Kill(); server.WaitForExit(); },
					ToNews +
					"tap 344 400\nwait 60\n" +		// news button: Infomation fails, the connection error
					"tap 515 272\nwait 60\n" +		// OK
					"quit\n", entry);

				Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
				Assert.True(game.IsErrorBack());
			}
		}

		[Fact]
		public void WithNoServerTheTitlesVersionCheckShowsTheConnectionErrorAndOkClosesIt()
		{
			// The entry URL points at a port where no server listens.
			var game = Host.Run("wait 700\n" +		// logo, title, the version check fails
				"quit\n",
				g => Assert.IsType<DialogConnectError>(g.SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR)),
				"tap 515 272\nwait 30\n" +		// OK
				"quit\n", "http://127.0.0.1:9/portal/entry.php");

			Assert.IsType<SceneTitle>(game.SceneManager().CurrentScene());
			Assert.Null(game.SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR));
			// Neither the error dialog nor sub-scene 1 is left open.
			Assert.Null(game.SceneManager().SubScene(1));
		}

		[Fact]
		public void AJapaneseRunReachesTheModeMenu()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + "quit\n", "ja-JP", entry);
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				Assert.True(game.IsLangJapanese());
				// The Japanese locale also reaches the texture loader, the string table and the
				// downloaded data archive below.
				Assert.Equal("ja-JP", TextureLoader.Locale);	// res/ art, not res_en/
				Assert.Equal("サーバーに接続できませんでした。", StringTable.GetString("CONNECTFAILED"));
				Assert.True(File.Exists(Path.Combine(Host.Root, "run/test/Documents/mod_ja_data001.zip")));
			}
		}
	}
}
