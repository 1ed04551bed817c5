/*
 * A SpriteButton that carries an extra back sprite. Position moves that sprite with the button,
 * and OnAdd puts it into the batch ahead of the button's own sprites. Every reset of the button's
 * look also resets the back sprite from the first SpdLabel entry of the shared data.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI; // add for using assets 

namespace Calterex
{
	public class ModeButton : SpriteButton
	{
		private CalterexData data = null;
		public ModeButton(CalterexData data)
		{
			this.data = data;
		}
		SpriteObjEX back = new SpriteObjEX();	// 立ち絵

		// 大まかな位置をここで制御
		public override void Position(Vector2 value) {
			base.Position(value);
			back.Position = value;
		}

		// ボタンを表示する
		public override bool OnAdd(SpriteBatch b) {
			b.Add(back);
			base.OnAdd(b);
			return true;
		}

		// ボタンを非表示にする
		public override bool OnRemove(SpriteBatch b) {
			return true;
		}

		// 見た目を再設定する
		protected override void internalReset(SpriteData btn, SpriteData txt) {
			base.internalReset(btn, txt);
			// Needs the data passed to the constructor to be non-null and SpdLabel to have at
			// least one entry.
			back.Reset(data.SpdLabel[0]);
		}

	}
}
