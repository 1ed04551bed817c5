/*
 * Draws a loading indicator: two text sprites above and below a row of nine sprites. The nine
 * sprites stretch vertically in a wave that runs left to right once per second. Reset picks the
 * images, Position lays everything out around a centre, and Elapsed advances the wave. OnAdd hands
 * all sprites to a SpriteBatch.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	public class WaitingImage : SpriteBatch.ITask
	{
		private SpriteObjEX text1;
		private SpriteObjEX text2;
		private SpriteObjEX []wakutin;
		int time;

		public WaitingImage()
		{
			text1 = new SpriteObjEX();
			text2 = new SpriteObjEX();

			wakutin = new SpriteObjEX[9];
			for (int i = 0; i < 9; i++){
				wakutin[i] = new SpriteObjEX();
			}

			time = 0;
		}

		/// <summary>
		/// A word index of -1 leaves that text sprite without an image. Reset ends by placing
		/// everything at (0,0), so Position must be called after it.
		/// </summary>
		public void Reset(SceneBase game, int primary_word, int secondry_word)
		{
			if (primary_word != -1){
				text1.Reset(game.Data().SpdFont[primary_word]);
			}
			else{
				text1.Reset();
			}

			if (secondry_word != -1){
				text2.Reset(game.Data().SpdFont[secondry_word]);
			}
			else{
				text2.Reset();
			}

			for (int i = 0; i < 9; i++){
				wakutin[i].Reset(game.Data().SpdGmObjs[i][0]);
				// Moving the origin to Y 155 makes the scaling below stretch each sprite from that
				// point.
				wakutin[i].Origin = new Vector2(wakutin[i].Origin.X, 155);
			}

			Position(0, 0);
		}


		public void Position(float x, float y)
		{
			text1.Position = new Vector2(x, y - 150);
			text2.Position = new Vector2(x, y + 30);

			for (int i = 0; i < 9; i++){
				// i=0 sits at x-240 and i=8 at x+240, 60 apart, centred on x.
				wakutin[i].Position = new Vector2(x - 240 + i * 60, y);
			}
		}

		public void Visible(bool value)
		{
			text1.Visible = value;
			text2.Visible = value;

			for (int i = 0; i < 9; i++){
				wakutin[i].Visible = value;
			}
		}

		public void Elapsed(int elapsedtime)
		{
			time += elapsedtime;
			// Wraps at 1000 ms, so Amount always receives a value from 0 up to just under 1.
			time = time % 1000;

			Amount(time / 1000.0f);
		}

		public void Amount(float value)
		{
			int time = (int)(value * 1300);

			for (int i = 0; i < 9; i++){
				// Each sprite is active for 500 units starting at i*100. For example, at time 650
				// sprite 2 has v=450, giving scale 1+50/250 = 1.2, while sprite 4 has v=250,
				// giving the peak 2.0.
				if (i * 100 <= time && time <= (i + 5) * 100){
					int v = time - i * 100;

					if (v < 250){
						wakutin[i].Scale = new Vector2(wakutin[i].Scale.X, 1.0f + v / 250.0f * 1.0f);
					}
					else {
						wakutin[i].Scale = new Vector2(wakutin[i].Scale.X, 1.0f + (500 - v) / 250.0f * 1.0f);
					}
				}
				else {
					wakutin[i].Scale = new Vector2(wakutin[i].Scale.X, 1.0f);
				}
			}
		}

		public bool OnAdd(SpriteBatch b)
		{
			b.Add(text1);
			b.Add(text2);
			b.Add(wakutin);
			return true;
		}

		public bool OnRemove(SpriteBatch b)
		{
			return true;
		}
	}
}
