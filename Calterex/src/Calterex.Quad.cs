namespace Calterex
{
	using System;
	using Sce.PlayStation.Core;
	
	//
	//  SpriteObj
	//
	public partial class SpriteObj
	{
		private void MakeQuad()
		{
			// The layout runs Y down and the engine Y up, so the quad is built with Y negated;
			// the angle turns the other way there, so a positive angle still turns clockwise on
			// screen. The quad's corner T is the source's bottom-left, where the UV starts too.
			// A 128x64 source with origin (64,32) at (320,480) and no angle gives T (256,-512)
			// and S (128,64).
			float c = FMath.Cos( this.angle );
			float s = FMath.Sin( this.angle );
			float ox = -this.origin.X * this.scale.X;
			float oy = ( this.origin.Y - this.source.Height ) * this.scale.Y;
			
			this.sprite.Quad.R = new Vector2( c, -s );
			this.sprite.Quad.S = new Vector2( this.source.Width * this.scale.X, this.source.Height * this.scale.Y );
			this.sprite.Quad.T = new Vector2( this.position.X + ox * c + oy * s, -this.position.Y - ox * s + oy * c );
		}
	}
}
