using Sce.PlayStation.Core;

namespace Calterex {
	public partial class SpriteFill
	{
		private void MakeQuad()
		{
			// Dest is in layout space (Y down) and the engine is Y up, so the quad's corner is the
			// rectangle's bottom-left with Y negated, e.g. dest (0,0,640,960) gives T (0,-960).
			sprite.Quad.R	= new Vector2( 1.0f, 0.0f );
			sprite.Quad.S	= new Vector2( dest.Width, dest.Height );
			sprite.Quad.T	= new Vector2( dest.X, -( dest.Y + dest.Height ) );
		}
	}
}
