// Stand-in for the game's server: answers every request Calterex sends (Network.cs), with the
// reply fields SceneNetworkConnect.cs reads. Start: dotnet run --project stubs/GameServer -- PORT
// (default 18080); it listens on http://127.0.0.1:PORT/ and prints one line per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	// ---- The starting state: the one place that says what the world and a new user begin with ----
	static class Start
	{
		public const int DataVersion = 1;		// the game downloads the data archive while its stored version is older
		// CALTEREX_MAINTENANCE=1: every request is answered with Cmd 10, as a server under maintenance does.
		public static readonly bool Maintenance = Environment.GetEnvironmentVariable("CALTEREX_MAINTENANCE") == "1";
		// CALTEREX_APPVERSION: the newest app version; an older app's version check is told to update (In00 10).
		public static readonly int AppVersion = int.TryParse(Environment.GetEnvironmentVariable("CALTEREX_APPVERSION"), out int v) ? v : 103;
		public const int Coins = 30;
		public static readonly int[] ItemIds = { 200, 201, 300, 301, 302 };	// midori kabu (continue), stamina stock, slow, grow, lock
		public static readonly int[] Items = { 3, 5, 3, 3, 3 };
		public static readonly int[] Icons = { 1, 2, 3, 4, 5, 6, 7, 8 };		// kabu icons owned (the 8 of the register dialog)
		public static readonly int[] Avatars = { 1, 2, 301, 302, 601, 602 };	// avatar parts owned; [0], [2], [4] are worn
		public static readonly int[] Stamps = { 1, 2, 401, 402 };				// stamps owned; [0] and [2] are set
		// Presents waiting: present type, event id, item kind, item id, series, count (10 coins; avatar wallpaper 3)
		public static readonly int[][] Presents = { new[] { 2, 0, 1, 100, 0, 10 }, new[] { 2, 0, 3, 3, 1, 1 } };
		// Login bonus by login day (repeating): item kind, item id, count; it arrives as a present of type 1.
		public static readonly int[][] LoginBonus = { new[] { 1, 100, 3 }, new[] { 1, 201, 1 }, new[] { 1, 300, 1 },
			new[] { 1, 301, 1 }, new[] { 1, 302, 1 }, new[] { 1, 200, 1 }, new[] { 1, 100, 10 } };
		public static readonly string[] Notices = { "Welcome! This is the stand-in server: it keeps nothing after it stops." };
		public const string DataLinkText = "Note the ID and password below.\\nEnter them on the other device to carry your data over.";
		// Events running: this week's (id 2, the last one was 1) ranks the best single score, this
		// month's (id 2, the last one was 1) the sum of all scores.
		public const int WeekEvent = 2, WeekWinners = 100, MonthEvent = 2;
		public static readonly int[] WeekPrize = { 2, 10, 0 };				// kind, id, series: kabu icon 10
		public static readonly int[] MonthWinners = { 10, 50, 100 };
		public static readonly int[][] MonthPrizes = { new[] { 3, 3, 1 }, new[] { 3, 303, 1 }, new[] { 3, 603, 1 } };
		// Shop: shop id, item id, count, price
		public static readonly int[][] Shop = {
			new[] { 1, 200, 1, 10 }, new[] { 2, 200, 3, 27 }, new[] { 3, 200, 5, 40 },
			new[] { 4, 201, 1, 5 }, new[] { 5, 201, 5, 22 }, new[] { 6, 201, 10, 40 },
			new[] { 7, 300, 1, 5 }, new[] { 8, 300, 3, 14 }, new[] { 9, 300, 5, 22 },
			new[] { 10, 301, 1, 5 }, new[] { 11, 301, 3, 14 }, new[] { 12, 301, 5, 22 },
			new[] { 13, 302, 1, 5 }, new[] { 14, 302, 3, 14 }, new[] { 15, 302, 5, 22 } };
		// The stand-in opponent: name; icon, avatar parts, start stamp, end stamp; its round score in % of the player's.
		public const string BotName = "Stand-in";
		public static readonly int[] BotLook = { 5, 1, 301, 601, 1, 401 };
		public const int BotPercent = 90;
		public const int MaxRounds = 3, ScoreMax = 2000, WinBonus = 10, DrawBonus = 3;
	}

	static class Program
	{
		static readonly World W = new World();
		static readonly DateTime Started = DateTime.Now;
		static string Base;

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
			Base = "http://127.0.0.1:" + port + "/";
			var http = new HttpListener();
			http.Prefixes.Add(Base);
			http.Start();
			Console.WriteLine("Stand-in game server on " + Base);
			while (true)
			{
				HttpListenerContext ctx = http.GetContext();
				try { Serve(ctx); }
				catch (Exception e) { Console.WriteLine(e); try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { } }
			}
		}

		// download/<file> -> the data archive; api/bt_message.php -> the API; anything else -> the entry.
		static void Serve(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			if (path.StartsWith("/download/"))
			{
				byte[] zip = path.Substring(10) == Data.FileName ? Data.Archive() : null;
				Console.WriteLine("GET " + path + " -> " + (zip == null ? "404" : zip.Length + " bytes"));
				Send(ctx, zip, "application/zip");
				return;
			}
			string body;
			using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
			Dictionary<string, string> f = Parse(body), reply;
			string cmd;
			if (path != "/api/bt_message.php") { cmd = "entry"; reply = Start.Maintenance ? Fail("10") : Ok(Base); }
			else { cmd = Get(f, "Cmd"); reply = Start.Maintenance ? Fail("10") : Dispatch(cmd, f); }
			string fields = string.Join(" ", f.Where(p => p.Key != "Cmd" && p.Key != "Key").Select(p => p.Key + "=" + (p.Value.Length > 24 ? p.Value.Substring(0, 24) + "…" : p.Value)));
			Console.WriteLine(cmd + " " + fields + " -> " + reply["Cmd"]);
			Send(ctx, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply)), "application/json; charset=utf-8");
		}

		static void Send(HttpListenerContext ctx, byte[] data, string type)
		{
			if (data == null) ctx.Response.StatusCode = 404;
			else { ctx.Response.ContentType = type; ctx.Response.ContentLength64 = data.Length; ctx.Response.OutputStream.Write(data, 0, data.Length); }
			ctx.Response.Close();
		}

		// The body is a JSON object sent as form data; strings and numbers alike come out as text.
		static Dictionary<string, string> Parse(string body)
		{
			var f = new Dictionary<string, string>();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(body))
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						f[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
			catch (Exception) { }
			return f;
		}

		static string Get(Dictionary<string, string> f, string key) { return f.TryGetValue(key, out string v) ? v : ""; }
		static int Int(Dictionary<string, string> f, string key) { return int.TryParse(Get(f, key), out int n) ? n : 0; }

		// A reply: Cmd "0" and the values as In00, In01, ... in order; every value is a string.
		static Dictionary<string, string> Ok(params object[] values)
		{
			var r = new Dictionary<string, string> { ["Cmd"] = "0" };
			for (int i = 0; i < values.Length; i++) r["In" + i.ToString("00")] = values[i].ToString();
			return r;
		}
		static Dictionary<string, string> Fail(string cmd = "1") { return new Dictionary<string, string> { ["Cmd"] = cmd, ["In05"] = "0" }; }
		static string J(params object[] v) { return string.Join("@@", v); }
		// "N@@group@@group…": the count first.
		static string N(IEnumerable<string> groups) { var g = groups.ToList(); return string.Join("@@", new[] { g.Count.ToString() }.Concat(g)); }
		static string N(IEnumerable<int> ids) { return N(ids.Select(i => i.ToString())); }
		static string Owned(User u, params int[] items) { return N(items.Select(i => J(i, u.Count(i)))); }
		static string Look(User u) { return J(u.Icon, u.Av1, u.Av2, u.Av3); }
		static string Day(DateTime d) { return d.ToString("yyyy/MM/dd"); }
		static long Unix(DateTime d) { return new DateTimeOffset(d).ToUnixTimeSeconds(); }

		static Dictionary<string, string> Dispatch(string cmd, Dictionary<string, string> f)
		{
			switch (cmd)
			{
			case "2002": return Version(f);
			case "0001":
				{
					User u = W.NewUser(Get(f, "In00"), Int(f, "In01"));
					return Ok(u.Id, u.Password);
				}
			case "0003": return Login(f);
			case "0018": return Ok(N(Start.Notices.Select(t => J(Day(Started), t))));
			case "0103": return Ok(J(1, Start.DataLinkText));
			case "0102":
				{
					User u = W.Users.Values.FirstOrDefault(o => o.LinkId == Get(f, "In00") && o.LinkPass == Get(f, "In01"));
					if (u == null) return Fail();
					// The account moves to the device that entered the code: a new password, a new code.
					u.Password = World.Secret(); u.Key = "";
					W.NewLink(u);
					return Ok(J(u.Id, u.Name), u.Password);
				}
			}
			// Everything else carries Id and the one-time Key from Login. A wrong key fails; the game
			// shows the connection error, goes back to the title and logs in again.
			User me = W.Auth(Get(f, "Id"), Get(f, "Key"));
			if (me == null) return Fail();
			switch (cmd)
			{
			case "0007":
				return Ok(0, J(me.Coins, me.Presents.Count, me.Count(200), me.Count(201)), Owned(me, 300, 301, 302), Look(me), J(W.BattleRank(me), me.Point, me.SeqWin));
			case "0008":
				return Ok(0, me.Coins, J(me.MaxRensa, me.MaxSyoumetu, me.MaxLevel, me.HiScore, me.Average), Look(me), J(me.Win, me.Lose, me.Draw, me.SeqWin, me.SeqLose));
			case "0032": return PostScore(me, f);
			case "0033":
				return Ok(J(me.Coins, me.Eiyou), J(me.HiScore, me.Average, W.ScoreRank(me)), Owned(me, 200, 201, 300, 301, 302), Look(me), 100);
			case "0034":
				if (me.Count(200) <= 0) return Fail();
				me.Add(200, -1);
				return Ok(J(1, me.Count(200)));
			case "0031":
			case "0041":
				{
					int mode = cmd == "0031" ? 0 : 1;
					Func<User, string> row = o => mode == 0 ? J(W.ScoreRank(o), o.Id, o.Name, o.Icon, o.HiScore) : J(W.BattleRank(o), o.Id, o.Name, o.Icon, o.Point);
					return Ok(row(me), N(W.Ranking(mode).Select(row)));
				}
			case "0020":
				{
					if (!W.Users.TryGetValue(Int(f, "In00"), out User o)) return Fail();
					return Ok(J(o.Id, o.Name), J(o.HiScore, o.Average), J(o.Win, o.Lose, o.Draw), Look(o));
				}
			case "3401":
				{
					Func<int[], string> sell = ids => N(Start.Shop.Where(s => ids.Contains(s[1])).Select(s => J(s[0], s[1], s[2], s[3])));
					return Ok(me.Coins, Owned(me, Start.ItemIds), 0, sell(new[] { 200 }), sell(new[] { 201 }), sell(new[] { 300, 301, 302 }));
				}
			case "3402":
				{
					// 2: not enough coins; 3: would hold more than 99.
					int[] s = Start.Shop.FirstOrDefault(x => x[0] == Int(f, "In00"));
					if (s == null) return Fail();
					if (me.Coins < s[3]) return Fail("2");
					if (me.Count(s[1]) + s[2] > 99) return Fail("3");
					me.Coins -= s[3];
					me.Add(s[1], s[2]);
					return Ok(J(s[0], me.Coins), 0, Owned(me, Start.ItemIds));
				}
			case "3410":
				{
					// Coins named by the product label (COIN05 -> "5"); no In00 for other labels.
					if (Int(f, "In00") <= 0) return Fail();
					me.Coins += Int(f, "In00");
					return Ok(J(Int(f, "In00"), me.Coins));
				}
			case "0904":
				me.Coins += Int(f, "In00");
				return Ok(J(Int(f, "In00"), me.Coins));
			case "0009": return EventList(me);
			case "0010":
			case "0011":
				{
					// The last event before the running one; the user had no rank in it.
					var (start, end) = cmd == "0010" ? Week(-1) : Month(-1);
					return Ok(N(new[] { J(1, 0, 0, Unix(start), Unix(end)) }));
				}
			case "0051":
				return Ok(N(me.Icons), N(me.Avatars.Where(a => a <= 300)), N(me.Avatars.Where(a => a > 300 && a <= 600)),
					N(me.Avatars.Where(a => a > 600)), J(4, me.Icon, me.Av1, me.Av2, me.Av3));
			case "0052":
				return Ok(N(me.Stamps.Where(s => s <= 400)), N(me.Stamps.Where(s => s > 400)), me.Stamp1, me.Stamp2);
			case "0053":
				me.Icon = Int(f, "In00"); me.Av1 = Int(f, "In01"); me.Av2 = Int(f, "In02"); me.Av3 = Int(f, "In03");
				return Ok();
			case "0054":
				me.Stamp1 = Int(f, "In00"); me.Stamp2 = Int(f, "In01");
				return Ok();
			case "0201":
				return Ok(N(me.Presents.Select(p => J(p.Id, p.Type, p.EventId, p.Kind, p.ItemId, p.Series, p.Count, p.Limit))));
			case "0202": return Receive(me, Int(f, "In00"));
			case "0101": return Ok(me.LinkId, me.LinkPass);
			case "5240":
			case "5244":
			case "5247":
			case "5146":
			case "5141":
			case "5145":
				return Battle(cmd, me, f);
			}
			return Fail();
		}

		// An update of the app while its version (In01) is older than AppVersion; else new data while
		// the game's stored version (In00) is older than DataVersion.
		static Dictionary<string, string> Version(Dictionary<string, string> f)
		{
			if (Int(f, "In01") < Start.AppVersion) return Ok(10);
			if (Int(f, "In00") < Start.DataVersion) return Ok(1, Base + "download/", N(new[] { Data.FileName }), Start.DataVersion);
			return Ok(0, "", 0, Start.DataVersion);
		}

		static Dictionary<string, string> Login(Dictionary<string, string> f)
		{
			if (!int.TryParse(Get(f, "Id"), out int id) || !W.Users.TryGetValue(id, out User u) || u.Password != Get(f, "Key"))
			{
				var r = Fail(); r["In05"] = "1";	// the account is unknown: the game forgets it and registers again
				return r;
			}
			u.Key = World.Secret();
			// The first login of a day counts the day and puts that day's bonus in the presents.
			DateTime today = DateTime.Now.Date;
			bool first = u.LastLogin != today;
			if (first)
			{
				u.Renzoku = u.LastLogin == today.AddDays(-1) ? u.Renzoku + 1 : 1;
				u.Tusan++;
				u.LastLogin = today;
				int[] b = Start.LoginBonus[(u.Tusan - 1) % Start.LoginBonus.Length];
				W.Give(u, 1, 0, b[0], b[1], 0, b[2]);
			}
			int[] t = Start.LoginBonus[(u.Tusan - 1) % Start.LoginBonus.Length], m = Start.LoginBonus[u.Tusan % Start.LoginBonus.Length];
			var ok = Ok(J(u.Renzoku, u.Tusan), u.Presents.Count, first ? 1 : 0, first ? J(1, t[0], t[1], t[2]) : J(0, 0, 0, 0), J(1, m[0], m[1], m[2]));
			ok["Key"] = u.Key;
			return ok;
		}

		// In06 lists what the play changed: 201 stocks gained, 300-302 used. (200 is spent by Continue.)
		static Dictionary<string, string> PostScore(User u, Dictionary<string, string> f)
		{
			int score = Int(f, "In00");
			u.Plays++; u.Total += score;
			u.HiScore = Math.Max(u.HiScore, score);
			u.MaxLevel = Math.Max(u.MaxLevel, Int(f, "In02"));
			u.MaxRensa = Math.Max(u.MaxRensa, Int(f, "In03"));
			u.MaxSyoumetu = Math.Max(u.MaxSyoumetu, Int(f, "In04"));
			u.Eiyou = Int(f, "In05");
			u.WeekBest = Math.Max(u.WeekBest, score);
			u.MonthTotal += score;
			string[] log = Get(f, "In06").Split("@@");
			for (int i = 1; i + 1 < log.Length; i += 2)
			{
				int item = int.Parse(log[i]), n = int.Parse(log[i + 1]);
				if (item == 201) u.Add(201, n);
				else if (item >= 300) u.Add(item, -n);
			}
			return Ok(W.ScoreRank(u), W.AverageRank(u));
		}

		static (DateTime, DateTime) Week(int offset)
		{
			DateTime start = Started.Date.AddDays(-(((int)Started.DayOfWeek + 6) % 7) + 7 * offset);
			return (start, start.AddDays(7).AddSeconds(-1));
		}

		static (DateTime, DateTime) Month(int offset)
		{
			DateTime start = new DateTime(Started.Year, Started.Month, 1).AddMonths(offset);
			return (start, start.AddMonths(1).AddSeconds(-1));
		}

		static Dictionary<string, string> EventList(User u)
		{
			var (ws, we) = Week(0);
			var (ms, me) = Month(0);
			int[] mw = Start.MonthWinners;
			return Ok(J(Start.WeekEvent, Start.WeekWinners, Unix(ws), Unix(we)), J(W.WeekRank(u), u.WeekBest), N(new[] { J(Start.WeekPrize[0], Start.WeekPrize[1], Start.WeekPrize[2]) }),
				J(Start.MonthEvent, mw[0], mw[1], mw[2], Unix(ms), Unix(me)), J(W.MonthRank(u), u.MonthTotal), N(Start.MonthPrizes.Select(p => J(p[0], p[1], p[2]))));
		}

		// Present id 0 takes them all. The count sent back for an item is the new total held.
		static Dictionary<string, string> Receive(User u, int id)
		{
			List<Present> got = u.Presents.Where(p => id == 0 || p.Id == id).ToList();
			if (got.Count == 0) return Ok(N(new[] { J(id, 1, 0, 0, 0) }));
			var rows = new List<string>();
			foreach (Present p in got)
			{
				int count = 1;
				if (p.Kind == 1 && p.ItemId == 100) count = u.Coins += p.Count;
				else if (p.Kind == 1) { u.Add(p.ItemId, p.Count); count = u.Count(p.ItemId); }
				else (p.Kind == 2 ? u.Icons : p.Kind == 3 ? u.Avatars : u.Stamps).Add(p.ItemId);
				u.Presents.Remove(p);
				rows.Add(J(p.Id, 0, p.Kind, p.ItemId, count));
			}
			return Ok(N(rows));
		}

		// Matching (5240 entry, 5244 cancel, 5247 ready, 5146 result) and rounds (5141 post, 5145 wait).
		static Dictionary<string, string> Battle(string cmd, User me, Dictionary<string, string> f)
		{
			W.Matches.TryGetValue(Int(f, "In00"), out Match m);
			Side own = m?.Own(me), opp = m?.Opp(me);
			Func<Side, string> look = s => s.U == null ? J(Start.BotLook[0], Start.BotLook[1], Start.BotLook[2], Start.BotLook[3]) : Look(s.U);
			Func<Side, int> stamp1 = s => s.U == null ? Start.BotLook[4] : s.U.Stamp1, stamp2 = s => s.U == null ? Start.BotLook[5] : s.U.Stamp2;
			Func<Side, string> name = s => s.U == null ? Start.BotName : s.U.Name;
			Func<Side, int> point = s => s.U == null ? s.Point : s.U.Point, rank = s => s.U == null ? s.Rank : W.BattleRank(s.U), seq = s => s.U == null ? 0 : s.U.SeqWin;
			switch (cmd)
			{
			case "5240":
				{
					m = W.Entry(me, Int(f, "In00"), out bool empty);
					if (empty) return Fail("5");	// no stamina stock: the game offers to buy some
					if (!m.Formed) return Ok(0, m.Id);
					own = m.Own(me); opp = m.Opp(me);
					return Ok(1, m.Id, J(me.Id, me.Name, me.Point, W.BattleRank(me), me.SeqWin), J(opp.U?.Id ?? 0, name(opp), point(opp), rank(opp), seq(opp)),
						J(look(own), stamp1(own)), J(look(opp), stamp1(opp)), Owned(me, 201, 300, 301, 302));
				}
			case "5244":
				W.Cancel(me, m);
				return Ok();
			case "5247":
				return Ok(W.Ready(me, m));
			case "5146":
				if (own == null || !m.Over) return Fail();
				return Ok(own.Details, Owned(me, 201, 300, 301, 302), J(me.Id, me.Name, me.Point, 0, W.BattleRank(me), me.SeqWin),
					J(opp.U?.Id ?? 0, name(opp), point(opp), 0, rank(opp), seq(opp)), J(look(own), stamp2(own)), J(look(opp), stamp2(opp)), J(0, own.Bonus));
			case "5141":
				{
					if (own == null || !m.Formed) return Fail();
					string[] used = Get(f, "In05").Split("@@");
					for (int i = 1; i + 1 < used.Length; i += 2) me.Add(int.Parse(used[i]), -int.Parse(used[i + 1]));
					W.Post(me, m, Int(f, "In01"), Int(f, "In02"), Get(f, "In06") == "1");
					return Ok(0, J(Int(f, "In01"), own.Sum()), Owned(me, 300, 301, 302));
				}
			case "5145":
				{
					// 0 the other side has not posted the round yet; 1 the round is done. In04 is
					// 0 while the match goes on, else 1 won / 2 lost / 3 draw, with In05 the points gained.
					if (own == null || !m.Formed) return Ok(2, 0, J(0, 0), J(0, 0, 0, 0), 0, 0);
					int round = Int(f, "In01");
					if (!W.RoundDone(me, m, round)) return Ok(0, 0, J(0, 0), J(0, 0, 0, 0), 0, 0);
					int end = m.Over && m.LastRound == round ? own.Details : 0;
					int ownStart = own.Before(round), ownAdd = own.Score[round], oppStart = opp.Before(round), oppAdd = opp.Score[round];
					return Ok(1, end, J(ownStart + ownAdd, oppStart + oppAdd), J(ownStart, ownAdd, oppStart, oppAdd), end, end != 0 ? own.Bonus : 0);
				}
			}
			return Fail();
		}
	}
}
