/*
 * Point-in-rectangle and rectangle-overlap tests on Rectangle values, using strict comparisons so
 * that touching edges do not count.
 */
using Sce.PlayStation.Core;

namespace Hound
{
	/// <summary>
	/// 交差判定
	/// </summary>
	public static class Intersect
	{
		/// <summary>
		/// PSMのRectangle型をCRectF32に変換
		/// </summary>
		/// <param name="value">変換するRectangle</param>
		/// <returns>変換したCRectF32</returns>
		private	static CRectF32 ToRectF32( Rectangle value )
		{
			// Passes X and Y together with the far edges X+Width and Y+Height.
			return new CRectF32( value.X, value.Y, value.X + value.Width, value.Y + value.Height );
		}
		
		public static bool Contain( Rectangle source, float x, float y )
		{
			// Strict on all four sides: a point with x equal to source.X lies outside.
			if( source.X < x && x < source.X + source.Width
				&& source.Y < y && y < source.Y + source.Height )
			{
				return true;
			}
			return false;
		}

		public static bool Contain( Rectangle source, Vector2 value )
		{
			return Contain( source, value.X, value.Y );
		}
		
		public static bool Collide( Rectangle source1, Rectangle source2 )
		{
			CRectF32 a= ToRectF32( source1 );
			CRectF32 b= ToRectF32( source2 );
			
			// Rectangles that only share an edge, such as one ending at X=10 and another starting
			// at 10, do not collide.
			if( a.Left < b.Right && a.Right > b.Left
				&& a.Top < b.Bottom && a.Bottom > b.Top )
			{
				return true;
			}
			return false;
		}
	}
}
