// Stand-in for the PlayStation Mobile SDK: 3x3 matrix for 2D homogeneous transforms
// (Sce.PlayStation.HighLevel.GameEngine2D.Base.Matrix3).
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	/// <summary>
	/// Columns X, Y and Z, for column vectors: M * (x, y, 1) = X x + Y y + Z.
	/// </summary>
	public struct Matrix3
	{
		internal Vector3 X, Y, Z;

		internal Matrix3( Vector3 x, Vector3 y, Vector3 z )
		{
			X = x;
			Y = y;
			Z = z;
		}

		internal static readonly Matrix3 Identity = new Matrix3(
			new Vector3( 1.0f, 0.0f, 0.0f ), new Vector3( 0.0f, 1.0f, 0.0f ), new Vector3( 0.0f, 0.0f, 1.0f ) );

		/// <summary>
		/// Translation by t, then rotation by the unit vector r (cos, sin) and scale s applied first.
		/// </summary>
		internal static Matrix3 TRS( Vector2 t, Vector2 r, Vector2 s )
		{
			return new Matrix3(
				new Vector3( r.X * s.X, r.Y * s.X, 0.0f ),
				new Vector3( -r.Y * s.Y, r.X * s.Y, 0.0f ),
				new Vector3( t.X, t.Y, 1.0f ) );
		}

		internal static Matrix3 Multiply( Matrix3 a, Matrix3 b )
		{
			return new Matrix3( a * b.X, a * b.Y, a * b.Z );
		}

		internal Vector2 TransformPoint( Vector2 p )
		{
			Vector3 v = this * new Vector3( p.X, p.Y, 1.0f );
			return new Vector2( v.X, v.Y );
		}

		public static Vector3 operator *( Matrix3 m, Vector3 v )
		{
			return new Vector3(
				m.X.X * v.X + m.Y.X * v.Y + m.Z.X * v.Z,
				m.X.Y * v.X + m.Y.Y * v.Y + m.Z.Y * v.Z,
				m.X.Z * v.X + m.Y.Z * v.Y + m.Z.Z * v.Z );
		}

		/// <summary>
		/// The inverse (adjugate / determinant); a singular matrix gives the identity.
		/// </summary>
		public Matrix3 Inverse()
		{
			float a = X.X, b = Y.X, c = Z.X;
			float d = X.Y, e = Y.Y, f = Z.Y;
			float g = X.Z, h = Y.Z, i = Z.Z;
			float det = a * ( e * i - f * h ) - b * ( d * i - f * g ) + c * ( d * h - e * g );
			if( det == 0.0f ) return Identity;
			float k = 1.0f / det;
			return new Matrix3(
				new Vector3( ( e * i - f * h ) * k, ( f * g - d * i ) * k, ( d * h - e * g ) * k ),
				new Vector3( ( c * h - b * i ) * k, ( a * i - c * g ) * k, ( b * g - a * h ) * k ),
				new Vector3( ( b * f - c * e ) * k, ( c * d - a * f ) * k, ( a * e - b * d ) * k ) );
		}
	}
}
