/*
 * Converts positions and sizes given in a scene's local coordinates, with Y pointing down, into
 * screen pixels for UI widgets. Point goes from local to world, then to normalized device
 * coordinates through the inverse of the camera's normalized-to-world matrix, then maps the -1..1
 * range to 0..1 with Y flipped and scales by the screen size; Size and Rect build on it.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	public class LocalScreen
	{
		public static Vector2 Point( Scene scene, Vector2 screensize, Vector2 point )
		{
			// Y is negated because the input Y grows downward while the scene's Y grows upward.
			point.Y = -point.Y;
			Vector2 worldPos = scene.LocalToWorld( point );
			Matrix3 invTransformMatrix = scene.Camera2D.NormalizedToWorldMatrix().Inverse();
			Vector3 normalized = invTransformMatrix * new Vector3( worldPos.X, worldPos.Y, 1.0f );
			Matrix4 mat = scene.Camera2D.GetTransform();
			Matrix3 mat2 = scene.Camera2D.NormalizedToWorldMatrix();
			// Normalized (0,0) maps to the screen center, and (-1,1) maps to the top-left corner
			// (0,0).
			return ( new Vector2( normalized.X / 2.0f, normalized.Y / -2.0f ) + 0.5f ) * screensize;
		}

		public static Vector2 Point( SceneBase game, float x, float y )
		{
			return Point( game, new Vector2( x, y ) );
		}
		public static Vector2 Point( SceneBase game, Vector2 point )
		{
			point.Y = -point.Y;
			Vector2 worldPos = game.LocalToWorld( point );
			Matrix3 invTransformMatrix = game.Camera2D.NormalizedToWorldMatrix().Inverse();
			Vector3 normalized = invTransformMatrix * new Vector3( worldPos.X, worldPos.Y, 1.0f );
			Matrix4 mat = game.Camera2D.GetTransform();
			Matrix3 mat2 = game.Camera2D.NormalizedToWorldMatrix();
			return ( new Vector2( normalized.X / 2.0f, normalized.Y / -2.0f ) + 0.5f ) * game.Main().ScreenSize;
		}

		public static Vector2 Size( SceneBase game, float w, float h )
		{
			// Subtracting the mapped origin cancels the translation, leaving only the scaled
			// extent.
			Vector2	sz1 = LocalScreen.Point( game, w, h );
			Vector2	sz2 = LocalScreen.Point( game, 0.0f, 0.0f );
			return ( new Vector2( sz1.X - sz2.X, sz1.Y - sz2.Y ) );
		}

		public static Vector2 Size( SceneBase game, Vector2 size )
		{
			return Size( game, size.X, size.Y );
		}

		public static Rectangle Rect( SceneBase game, float x, float y, float w, float h )
		{
			Vector2	pos = LocalScreen.Point( game, x, y );
			Vector2	sz1 = LocalScreen.Size( game, w, h );
			return ( new Rectangle( pos.X, pos.Y, sz1.X, sz1.Y ) );
		}
		
		public static Rectangle Rect( SceneBase game, Vector2 point, Vector2 size )
		{
			return Rect( game, point.X, point.Y, size.X, size.Y );
		}

		public static float MinScale( SceneBase game )
		{
			// Takes the smaller per-axis ratio of real to virtual screen, e.g. 1280x720 against
			// 640x960 gives 2.0 and 0.75, so 0.75.
			float	scale1 = (float)game.Main().ScreenSize.X / (float)game.Main().VirtualScreenSize.X;
			float	scale2 = (float)game.Main().ScreenSize.Y / (float)game.Main().VirtualScreenSize.Y;
			return FMath.Min( scale1, scale2 );
		}

		public static int FontSize( SceneBase game, int size )
		{
			return (int)FMath.Round( Size( game, 0, size ).X );
		}

		public static Vector2 Zero( SceneBase game )
		{
			return Point( game, Vector2.Zero );
		}
	}

} // Calterex
