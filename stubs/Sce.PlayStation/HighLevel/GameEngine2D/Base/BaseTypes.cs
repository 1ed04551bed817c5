// Stand-in for the PlayStation Mobile SDK: small GameEngine2D.Base types (GraphicsContextAlpha,
// TextureInfo, TRS).
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public class GraphicsContextAlpha
	{
		internal GraphicsContextAlpha( GraphicsContext context )
		{
			Context = context;
		}

		public GraphicsContext Context { get; private set; }
	}

	public class TextureInfo
	{
		public Texture2D Texture;
	}

	/// <summary>
	/// A rectangle as translation T, rotation R (unit vector cos, sin) and size S; used for sprite
	/// quads and UVs.
	/// </summary>
	public struct TRS
	{
		public Vector2 T;
		public Vector2 R;
		public Vector2 S;

		/// <summary>
		/// The unit square (0,0)-(1,1).
		/// </summary>
		internal static TRS Quad0_1
		{
			get { return new TRS { T = new Vector2( 0.0f, 0.0f ), R = new Vector2( 1.0f, 0.0f ), S = new Vector2( 1.0f, 1.0f ) }; }
		}
	}
}
