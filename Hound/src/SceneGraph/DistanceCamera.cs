/*
 * Camera that orbits its Target. Each Update places it at distance Depth and height Hight around
 * the target at Angle, rebuilds Up from the view direction, and lets CameraNode compute the
 * matrices.
 */
using Sce.PlayStation.Core;

using System;

namespace Hound.SceneGraph
{
	/// <summary>
	/// DistanceCamera
	/// </summary>
	public class DistanceCamera : CameraNode
	{
		private float angle;
		private float depth;
		private float hight;

		public float Angle
		{
			get { return angle; }
			set { angle = value; }	
		}

		public float Depth
		{
			get { return depth; }
			set { depth = value; }
		}

		public float Hight
		{
			get { return hight; }
			set { hight = value; }
		}

		public override void Update (GameTime gameTime)
		{
			// Angle is in radians about the Y axis, so at Angle 0 the camera sits at Target + (0,
			// Hight, Depth).
			Position = Target + new Vector3 (FMath.Sin (angle) * depth, hight, FMath.Cos (Angle) * depth);

			Vector3 d = (Target - Position).Normalize();
			Vector3 left = d.Cross ( Vector3.UnitY );
			// Looking straight up or down makes the cross product zero, so UnitX is used instead
			// to keep Up defined.
			if (left.IsZero ())
				left = Vector3.UnitX;
			Up = left.Cross (d);

			base.Update (gameTime);
		}
	}
}
