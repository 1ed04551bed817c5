/*
 * Holds the data of one match between the local player and an opponent: points, rank, wins and
 * several avatar numbers, plus the opponent's name and a match id.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class CalterexMatch
	{
		public class Own
		{
			public int point;
			public int rank;
			public int win;
			public int avtSt;
		}
		public class Opponent
		{
			public string name;
			public int point;
			public int rank;
			public int win;
			public int avtIc;
			public int avt1;
			public int avt2;
			public int avt3;
			public int avtSt;
		}
		public int matchid = 0;
		public Own own = new Own();
		public Opponent opponent = new Opponent();

		/// <summary>
		/// Clears every field in place rather than replacing own and opponent, so references to
		/// those objects held elsewhere stay valid; the opponent name becomes null, not empty.
		/// </summary>
		public void Reset()
		{
			matchid = 0;
			own.point = 0;
			own.rank = 0;
			own.win = 0;
			own.avtSt = 0;

			opponent.name = null;
			opponent.point = 0;
			opponent.rank = 0;
			opponent.win = 0;
			opponent.avt1 = 0;
			opponent.avt2 = 0;
			opponent.avt3 = 0;
			opponent.avtIc = 0;
			opponent.avtSt = 0;
		}
	}

} // Calterex
