using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Calterex;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class MyroomTests
	{
		private const string ToMyroom =
			"tap 438 85\nwait 200\n";		// mode button 5: my room (MyData, AvatarList, StampList)

		// The id of a part the lab textures hold now (LaboResource keeps it private).
		private static int LaboId(CalterexActivity game, string part)
		{
			object texture = typeof(LaboResource).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Data().LaboOwn);
			return (int)texture.GetType().GetField("id").GetValue(texture);
		}

		[Fact]
		public void ChangingKabuIconWallpaperDeskAndInteriorSavesThemAndShowsThemInTheRoom()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				string pick = "wait 60\ntap 425 280\nwait 30\ntap 706 435\nwait 60\n";	// the second in the list; OK: AvatarChange
				var game = Host.Run(Host.ToModeMenu + ToMyroom +
					"tap 856 468\n" + pick +		// kabu icon button
					"tap 856 336\n" + pick +		// wallpaper button
					"tap 856 208\n" + pick +		// desk button
					"tap 856 76\n" + pick +			// interior button
					"quit\n", "en-US", entry);
				server.Kill();

				Assert.IsType<SceneMyroom>(game.SceneManager().CurrentScene());
				Assert.Equal(2, game.SaveData().GetIcon());
				Assert.Equal(2, game.SaveData().GetAvatar1());
				Assert.Equal(302, game.SaveData().GetAvatar2());
				Assert.Equal(602, game.SaveData().GetAvatar3());
				Assert.Equal(2, LaboId(game, "avtkabu"));
				Assert.Equal(2, LaboId(game, "avtkabegami"));
				Assert.Equal(302, LaboId(game, "avttukue"));
				Assert.Equal(602, LaboId(game, "avtkomono"));
			}
		}

		[Fact]
		public void ChangingBattleStampsReachesTheServerAndRejectGoesBackToTheFirstStamp()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + ToMyroom +
					"tap 608 416\nwait 60\n" +		// start stamp button
					"tap 384 157\nwait 30\n" +		// the second stamp (2)
					"tap 706 435\nwait 60\n" +		// OK: StampChange
					"tap 608 128\nwait 60\n" +		// end stamp button
					"tap 384 157\nwait 30\n" +		// the second stamp (402)
					"tap 706 435\nwait 60\n" +		// OK: StampChange
					"tap 608 416\nwait 60\n" +		// start stamp button
					"tap 706 274\nwait 30\n" +		// Reject
					"tap 706 435\nwait 60\n" +		// OK: StampChange
					"tap 140 484\nwait 100\n" +		// back: the mode menu
					"quit\n", "en-US", entry);

				// The server's stamp list for this player: In02 start stamp, In03 end stamp.
				string body = "{\"Cmd\":\"0052\",\"Id\":\"" + game.SaveData().GetUserID() + "\",\"Key\":\"" + game.SaveData().GetOneTimePassword() + "\"}";
				string api = entry.Replace("portal/entry.php", "api/bt_message.php");
				string reply = new HttpClient().PostAsync(api, new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
				server.Kill();

				Assert.IsType<SceneMode>(game.SceneManager().CurrentScene());
				JsonElement json = JsonDocument.Parse(reply).RootElement;
				Assert.Equal("1", json.GetProperty("In02").GetString());
				Assert.Equal("402", json.GetProperty("In03").GetString());
			}
		}

		[Fact]
		public void MyroomShowsTheOwnStatistics()
		{
			string entry;
			using (var server = Host.StartServer(out entry))
			{
				var game = Host.Run(Host.ToModeMenu + ToMyroom + "quit\n", "en-US", entry);
				server.Kill();

				var room = game.SceneManager().CurrentScene();
				Assert.IsType<SceneMyroom>(room);
				System.Func<string, string> text = name => ((Label)typeof(SceneMyroom).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(room)).Text;
				Assert.Equal("Alice", text("m_UITextName"));
				Assert.Equal("0", text("m_UITextRensa"));
				Assert.Equal("0", text("m_UITextHighscore"));
				Assert.Equal("0", text("m_UITextWin"));
				Assert.Equal("0", text("m_UITextSeqLose"));
			}
		}
	}
}
