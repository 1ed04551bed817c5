/*
 * Draws a rectangle cut from a texture as a tinted GameEngine2D sprite. Setting Source or Dest
 * rebuilds the quad and UV, and the inner sprite converts the 0..255 WrpColor into a 0..1 color
 * right before each draw; Node exposes the sprite for adding to a scene.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex {
	public partial class SpriteFill
	{
		private SpriteImpl	sprite;
		private Rectangle	source;
		private Rectangle	dest;
		private class SpriteImpl : SpriteUV
		{
			private WrpColor	color;
			public new WrpColor Color
			{
				get { return color; }
				set { color = value; }
			}
			public SpriteImpl() : base( new TextureInfo() ) { color = new WrpColor(); }
			public override void Draw()
			{
				// The tint is kept in a separate WrpColor, so it is converted on every draw and
				// changes take effect without setting the color again.
				base.Color = new Vector4( color.R() / 255.0f, color.G() / 255.0f, color.B() / 255.0f, color.A() / 255.0f );
				base.Draw();
			}
		}
		private void MakeUV()
		{
			// With no texture there is nothing to normalize against, so the UV is left unchanged.
			if ( sprite.TextureInfo.Texture == null ) {
				return;
			}
			sprite.UV.T.X = source.X / sprite.TextureInfo.Texture.Width;
			// The UV origin is bottom-left, so V is flipped: a 64-high source at Y 0 in a 256-high
			// texture gives T.Y 0.75 and S.Y 0.25.
			sprite.UV.T.Y = 1.0f - ( source.Y + source.Height ) / sprite.TextureInfo.Texture.Height;
			sprite.UV.S.X = source.Width / sprite.TextureInfo.Texture.Width;
			sprite.UV.S.Y = source.Height / sprite.TextureInfo.Texture.Height;
		}
		public SpriteFill()
		{
			sprite	= new SpriteImpl();
		}
		
		public void Reset()
		{
			Reset( (Texture2D)null );
		}
		public void Reset( Texture2D texture )
		{
			sprite.TextureInfo.Texture = texture;
			if ( texture != null ) {
				source.Width	= texture.Width;
				source.Height	= texture.Height;
			} else {
				source	= new Rectangle();
			}
			Color	= new WrpColor();
			Visible	= true;
			MakeQuad();
			MakeUV();
		}

		public Sce.PlayStation.HighLevel.GameEngine2D.Node Node {
			get { return sprite; }
		}
		public WrpColor Color {
			get {
				return sprite.Color;
			}
			set {
				sprite.Color = value;
			}
		}
		public bool Visible {
			get {
				return sprite.Visible;
			}
			set {
				sprite.Visible = value;
			}
		}
		public Rectangle Source {
			get {
				return source;
			}
			set {
				source = value;
				MakeQuad();
				MakeUV();
			}
		}
		public Rectangle Dest {
			get {
				return dest;
			}
			set {
				dest = value;
				MakeQuad();
				MakeUV();
			}
		}
		public Texture2D Texture {
			get {
				return sprite.TextureInfo.Texture;
			}
			set {
				// Unlike Reset, this does not resize Source or rebuild the UV.
				sprite.TextureInfo.Texture = value;
			}
		}
	}
}
