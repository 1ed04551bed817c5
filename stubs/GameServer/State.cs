// Stand-in for the game's server: what it keeps in memory (users, presents, rankings, matches).
// Nothing is saved; a restart forgets everyone, and the game then registers anew.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
	class User
	{
		public int Id;
		public string Name, Password, Key = "", LinkId, LinkPass;
		public int Coins, Eiyou;										// eiyou: the 0..99 part of stamina; full stocks are item 201
		public Dictionary<int, int> Items = new Dictionary<int, int>();	// 200, 201, 300, 301, 302 -> count
		public int Icon, Av1, Av2, Av3, Stamp1, Stamp2;
		public SortedSet<int> Icons = new SortedSet<int>(), Avatars = new SortedSet<int>(), Stamps = new SortedSet<int>();
		public int HiScore, Plays, MaxLevel, MaxRensa, MaxSyoumetu, WeekBest;
		public long Total, MonthTotal;
		public int Point, Win, Lose, Draw, SeqWin, SeqLose;
		public List<Present> Presents = new List<Present>();
		public DateTime LastLogin;
		public int Renzoku, Tusan;

		public int Count(int item) { return Items.TryGetValue(item, out int c) ? c : 0; }
		public void Add(int item, int n) { Items[item] = Math.Clamp(Count(item) + n, 0, 99); }
		// The average as the game sends and reads it: times 100.
		public int Average { get { return Plays == 0 ? 0 : (int)(Total * 100 / Plays); } }
	}

	class Present
	{
		public int Id, Type, EventId, Kind, ItemId, Series, Count;
		public long Limit;
	}

	// One side of a match; U == null is the stand-in opponent.
	class Side
	{
		public User U;
		public bool Ready, Full;
		public Dictionary<int, int> Score = new Dictionary<int, int>();	// round -> that round's score
		public int Details, Bonus;										// when over: 1 won, 2 lost, 3 draw; points gained
		public int Point, Rank;											// the stand-in's, copied from its opponent
		public DateTime Seen;

		public int Before(int round) { return Score.Where(p => p.Key < round).Sum(p => p.Value); }
		public int Sum() { return Score.Values.Sum(); }
	}

	class Match
	{
		public int Id;
		public Side[] S = new Side[2];
		public bool Formed, CalledOff, Over;
		public int LastRound;
		public DateTime Posted;

		public Side Own(User u) { return S.FirstOrDefault(s => s != null && s.U == u); }
		public Side Opp(User u) { return S.FirstOrDefault(s => s != null && s.U != u); }
	}

	class World
	{
		public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
		public readonly Dictionary<int, Match> Matches = new Dictionary<int, Match>();
		int nextUser = 1, nextPresent = 1, nextMatch = 1;

		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
		public static string Secret() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(); }

		public User NewUser(string name, int icon)
		{
			var u = new User { Id = nextUser++, Name = name.Replace("@@", "@"), Password = Secret(), Icon = icon,
				Coins = Start.Coins, Av1 = Start.Avatars[0], Av2 = Start.Avatars[2], Av3 = Start.Avatars[4], Stamp1 = Start.Stamps[0], Stamp2 = Start.Stamps[2] };
			for (int i = 0; i < Start.ItemIds.Length; i++) u.Items[Start.ItemIds[i]] = Start.Items[i];
			u.Icons.UnionWith(Start.Icons); u.Icons.Add(icon);
			u.Avatars.UnionWith(Start.Avatars);
			u.Stamps.UnionWith(Start.Stamps);
			foreach (int[] p in Start.Presents) Give(u, p[0], p[1], p[2], p[3], p[4], p[5]);
			NewLink(u);
			Users[u.Id] = u;
			return u;
		}

		public void NewLink(User u)
		{
			u.LinkId = RandomNumberGenerator.GetInt32(10000000, 100000000).ToString();
			u.LinkPass = Secret().Substring(0, 8);
		}

		public void Give(User u, int type, int eventId, int kind, int itemId, int series, int count)
		{
			u.Presents.Add(new Present { Id = nextPresent++, Type = type, EventId = eventId, Kind = kind, ItemId = itemId, Series = series, Count = count, Limit = Now + 30 * 86400 });
		}

		// Null when the id is unknown or the one-time key is not the one Login handed out last.
		public User Auth(string id, string key)
		{
			return int.TryParse(id, out int n) && Users.TryGetValue(n, out User u) && u.Key != "" && u.Key == key ? u : null;
		}

		// Ranks: 1 + those ahead; 0 while the user has nothing in that list.
		public int ScoreRank(User u) { return u.Plays == 0 ? 0 : 1 + Users.Values.Count(o => o.Plays > 0 && o.HiScore > u.HiScore); }
		public int AverageRank(User u) { return u.Plays == 0 ? 0 : 1 + Users.Values.Count(o => o.Plays > 0 && o.Average > u.Average); }
		public int BattleRank(User u) { return 1 + Users.Values.Count(o => o.Point > u.Point); }
		public int WeekRank(User u) { return u.WeekBest == 0 ? 0 : 1 + Users.Values.Count(o => o.WeekBest > u.WeekBest); }
		public int MonthRank(User u) { return u.MonthTotal == 0 ? 0 : 1 + Users.Values.Count(o => o.MonthTotal > u.MonthTotal); }

		// Mode 0: high scores; mode 1: battle points. The top 50.
		public IEnumerable<User> Ranking(int mode)
		{
			return mode == 0 ? Users.Values.Where(o => o.Plays > 0).OrderByDescending(o => o.HiScore).Take(50)
			                 : Users.Values.OrderByDescending(o => o.Point).Take(50);
		}

		// ---- Matching ----
		// A player who enters waits for a second player; if nobody has come by the player's next
		// entry (the game asks again every 10 s with the match id), the stand-in opponent takes
		// the other side. Forming a match takes one stamina stock (item 201) from each player.
		public Match Entry(User u, int matchId, out bool empty)
		{
			empty = false;
			if (Matches.TryGetValue(matchId, out Match m) && m.Own(u) != null && !m.CalledOff)
			{
				if (!m.Formed) Form(m, null);
				return m;
			}
			foreach (Match old in Matches.Values.Where(x => !x.Formed && x.S[0].U == u).ToList()) Matches.Remove(old.Id);
			if (u.Count(201) <= 0) { empty = true; return null; }
			m = Matches.Values.FirstOrDefault(x => !x.Formed && !x.CalledOff && x.S[0].U != u && (DateTime.Now - x.S[0].Seen).TotalSeconds < 30);
			if (m != null) { Form(m, u); return m; }
			m = new Match { Id = nextMatch++ };
			m.S[0] = new Side { U = u, Seen = DateTime.Now };
			Matches[m.Id] = m;
			return m;
		}

		void Form(Match m, User second)
		{
			m.S[1] = new Side { U = second, Ready = second == null, Point = m.S[0].U.Point, Rank = BattleRank(m.S[0].U) };
			m.Formed = true;
			foreach (Side s in m.S) if (s.U != null) s.U.Add(201, -1);
		}

		public void Cancel(User u, Match m)
		{
			if (m == null || m.Own(u) == null) return;
			if (!m.Formed) Matches.Remove(m.Id);
			else if (m.LastRound == 0) m.CalledOff = true;
		}

		// 0 the opponent is not ready yet, 1 both ready, 2 called off.
		public int Ready(User u, Match m)
		{
			if (m == null || m.CalledOff || !m.Formed) return 2;
			m.Own(u).Ready = true;
			return m.Opp(u).Ready ? 1 : 0;
		}

		// The stand-in opponent's round score: BotPercent of the player's score in that round.
		public void Post(User u, Match m, int round, int score, bool full)
		{
			Side own = m.Own(u), opp = m.Opp(u);
			own.Score[round] = score;
			own.Full |= full;
			if (opp.U == null) opp.Score[round] = score * Start.BotPercent / 100;
			m.Posted = DateTime.Now;
			Resolve(m, round);
		}

		// A second player who has not posted a round 60 s after the other is counted 0 for it.
		public bool RoundDone(User u, Match m, int round)
		{
			Side opp = m.Opp(u);
			if (m.Own(u).Score.ContainsKey(round) && !opp.Score.ContainsKey(round) && (DateTime.Now - m.Posted).TotalSeconds > 60)
			{
				opp.Score[round] = 0;
				Resolve(m, round);
			}
			return m.S.All(s => s.Score.ContainsKey(round));
		}

		// The match ends after round MaxRounds, when both totals together pass ScoreMax (the
		// battle gauge's limit), or when a player's board filled. The higher total wins.
		void Resolve(Match m, int round)
		{
			if (m.Over || m.LastRound >= round || !m.S.All(s => s.Score.ContainsKey(round))) return;
			m.LastRound = round;
			int a = m.S[0].Sum(), b = m.S[1].Sum();
			if (round < Start.MaxRounds && a + b <= Start.ScoreMax && !m.S[0].Full && !m.S[1].Full) return;
			m.Over = true;
			for (int i = 0; i < 2; i++)
			{
				Side s = m.S[i];
				int mine = i == 0 ? a : b, theirs = i == 0 ? b : a;
				s.Details = mine > theirs ? 1 : mine < theirs ? 2 : 3;
				s.Bonus = s.Details == 1 ? Start.WinBonus : s.Details == 3 ? Start.DrawBonus : 0;
				if (s.U == null) continue;
				s.U.Point += s.Bonus;
				if (s.Details == 1) { s.U.Win++; s.U.SeqWin++; s.U.SeqLose = 0; }
				else if (s.Details == 2) { s.U.Lose++; s.U.SeqLose++; s.U.SeqWin = 0; }
				else { s.U.Draw++; s.U.SeqWin = 0; s.U.SeqLose = 0; }
			}
		}
	}
}
