// Stand-in for the PlayStation Mobile SDK: the 2D camera of a GameEngine2D scene
// (Sce.PlayStation.HighLevel.GameEngine2D.Base.Camera2D).
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	/// <summary>
	/// An orthographic view of the world: a center and two half-axes (support vectors) that the
	/// screen edges map to. Normalized screen coordinates run from (-1,-1) at the bottom left to
	/// (1,1) at the top right; world = center + x * support1 + y * support2. The aspect is the
	/// screen's (Director's context, 960/544 without one). A new camera shows the screen in pixels,
	/// origin at the bottom left.
	/// </summary>
	public class Camera2D
	{
		private Vector2 center;
		private Vector2 support1;
		private Vector2 support2;

		internal Camera2D()
		{
			float w = ScreenWidth();
			float h = ScreenHeight();
			center = new Vector2( w / 2.0f, h / 2.0f );
			support1 = new Vector2( w / 2.0f, 0.0f );
			support2 = new Vector2( 0.0f, h / 2.0f );
		}

		private static float ScreenWidth()
		{
			var director = Director.Instance;
			return director != null ? director.GL.Context.Screen.Width : 960.0f;
		}

		private static float ScreenHeight()
		{
			var director = Director.Instance;
			return director != null ? director.GL.Context.Screen.Height : 544.0f;
		}

		public void SetViewFromWidthAndCenter( float width, Vector2 center )
		{
			float aspect = ScreenWidth() / ScreenHeight();
			this.center = center;
			support1 = new Vector2( width / 2.0f, 0.0f );
			support2 = new Vector2( 0.0f, width / 2.0f / aspect );
		}

		public void SetViewFromHeightAndCenter( float height, Vector2 center )
		{
			float aspect = ScreenWidth() / ScreenHeight();
			this.center = center;
			support1 = new Vector2( height / 2.0f * aspect, 0.0f );
			support2 = new Vector2( 0.0f, height / 2.0f );
		}

		public Vector2 NormalizedToWorld( Vector2 pos )
		{
			return new Vector2(
				center.X + pos.X * support1.X + pos.Y * support2.X,
				center.Y + pos.X * support1.Y + pos.Y * support2.Y );
		}

		public Matrix3 NormalizedToWorldMatrix()
		{
			return new Matrix3(
				new Vector3( support1.X, support1.Y, 0.0f ),
				new Vector3( support2.X, support2.Y, 0.0f ),
				new Vector3( center.X, center.Y, 1.0f ) );
		}

		/// <summary>
		/// World to normalized screen coordinates (the view-projection), as a Matrix4.
		/// </summary>
		public Matrix4 GetTransform()
		{
			Matrix3 inv = NormalizedToWorldMatrix().Inverse();
			Matrix4 m = Matrix4.Identity;
			m.M11 = inv.X.X;
			m.M12 = inv.X.Y;
			m.M21 = inv.Y.X;
			m.M22 = inv.Y.Y;
			m.M41 = inv.Z.X;
			m.M42 = inv.Z.Y;
			return m;
		}
	}
}
