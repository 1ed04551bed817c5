// TimeRuler's methods are [Conditional("TIMERULER")]: calls from this file are compiled in.
#define TIMERULER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Hound;
using Sce.PlayStation.Core;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Joins the "game" xUnit collection, so it never runs in parallel with the other game tests.
	/// </summary>
	[Collection("game")]
	public class HoundTimeRulerTests
	{
		private class RulerGame : Game
		{
			public TimeRuler Ruler;

			public override void Initialize()
			{
				Ruler = new TimeRuler(this, 60);
			}

			public override void Update(GameTime gameTime)
			{
				// One frame: "update" is closed after a 2 ms sleep, which gives it a measurable
				// width, while "unfinished" is begun but never ended before Exit, so only finished
				// marks should reach the batch.
				Ruler.StartFrame();
				Ruler.BeginMark("update", new Color(255, 0, 0, 255));
				Thread.Sleep(2);
				Ruler.EndMark("update");
				Ruler.BeginMark("unfinished", new Color(0, 255, 0, 255));
				Exit();
			}

			public override void Draw(GameTime gameTime)
			{
				Ruler.Draw();
			}

			public override void Destroy()
			{
			}
		}

		[Fact]
		public void TimeRulerDrawsItsBarAndEachFinishedMark()
		{
			Environment.SetEnvironmentVariable("PSM_SCRIPT", null);
			var game = new RulerGame();

			game.Run();

			object batch = Peek.Field(game.Ruler, "m_Batch");
			IList vertices = Peek.Vertices(Peek.Field(batch, "vertexBuffer"));
			// Two sprites means the bar plus the one finished mark, and the unfinished mark adds
			// nothing.
			Assert.Equal(2, ((IList)Peek.Field(batch, "sprites")).Count);
			var quads = new List<Vector4>();
			var colours = new List<Color>();
			for (int i = 0; i < 2; i++)
			{
				// Each sprite takes four vertices, so sprite i starts at vertex i * 4.
				Vector4 at = (Vector4)Peek.Field(vertices[i * 4], "Texcoord0");
				Vector4 size = (Vector4)Peek.Field(vertices[i * 4], "Texcoord1");
				quads.Add(new Vector4(at.X, at.Y, size.X, size.Y));
				colours.Add((Color)Peek.Field(vertices[i * 4], "Color"));
			}
			// The bar: 80% of the 960 wide view, 30 above its bottom.
			int bar = quads.IndexOf(new Vector4(96, 514, 768, 16));
			Assert.True(bar >= 0);
			Assert.Equal(new Color(0, 0, 0, 128), colours[bar]);
			// With two quads, 1 - bar picks the other one: 0 gives 1 and 1 gives 0.
			Vector4 mark = quads[1 - bar];
			// The mark sits inside the bar and ends on its bottom edge: 519 + 11 = 514 + 16 = 530.
			Assert.Equal(519f, mark.Y);
			Assert.Equal(11f, mark.W);
			// Between the bar's left edge 96 and its right edge 96 + 768 = 864.
			Assert.InRange(mark.X, 96f, 864f);
			Assert.Equal(new Color(255, 0, 0, 255), colours[1 - bar]);
		}
	}
}
