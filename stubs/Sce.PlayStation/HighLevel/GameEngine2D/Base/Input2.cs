// Stand-in for the PlayStation Mobile SDK: GameEngine2D input helper
// (Sce.PlayStation.HighLevel.GameEngine2D.Base.Input2).
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public static class Input2
	{
		/// <summary>
		/// A finger: Down while it touches, Press on the update it went down, Pos in normalized
		/// screen coordinates (-1..1, Y up: bottom left (-1,-1), top right (1,1)); Pos keeps the
		/// last place once the finger is up.
		/// </summary>
		public class TouchData
		{
			public bool Down;
			public bool Press;
			public Vector2 Pos;
		}

		private static readonly TouchData touch00 = new TouchData();

		public static TouchData Touch00
		{
			get { return touch00; }
		}

		/// <summary>
		/// Reads Touch.GetData(0) (X, Y in -0.5..0.5, Y down); the first entry is finger 0.
		/// Called by Director.Update.
		/// </summary>
		internal static void Update()
		{
			bool down = false;
			var list = Touch.GetData( 0 );
			if( list != null && list.Count > 0 )
			{
				var data = list[ 0 ];
				touch00.Pos = new Vector2( data.X * 2.0f, -data.Y * 2.0f );
				down = data.Status == TouchStatus.Down || data.Status == TouchStatus.Move;
			}
			touch00.Press = down && !touch00.Down;
			touch00.Down = down;
		}
	}
}
