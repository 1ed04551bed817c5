/*
 * Camera node whose Update rebuilds the view matrix from its position, target and up vector, and
 * the projection from either perspective or orthographic settings, before running the base node
 * update. LookAt and Projection hold the values from the most recent Update, so they are stale
 * until Update has run.
 */
using Sce.PlayStation.Core;

namespace Hound.SceneGraph
{
	public class CameraNode : Node
	{
		private Vector3 target;
		private Vector3 up;
		private float fovy;
		private float aspect;
		private float width;
		private float height;
		private float nearClip;
		private float farClip;
		private Matrix4 lookAt;
		private Matrix4 projection;
		/// <summary>
		/// Perspective uses Fovy, Aspect and the clip planes, while Ortho uses Width, Height and
		/// the clip planes.
		/// </summary>
		private CameraMode mode = CameraMode.Perspective;

		public Vector3 Target
		{
			get { return target; }
			set { target = value; }
		}

		public Vector3 Up
		{
			get { return up; }
			set { up = value; }
		}

		public float Fovy
		{
			get { return fovy; }
			set { fovy = value; }
		}

		public float Aspect
		{
			get { return aspect; }
			set { aspect = value; }
		}

		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		public float NearClip
		{
			get { return nearClip; }
			set { nearClip = value; }
		}

		public float FarClip
		{
			get { return farClip; }
			set { farClip = value; }
		}

		public Matrix4 LookAt{
			get { return lookAt; }
		}

		// frame でカメラが更新された際に
		/// <summary>
		/// ビュー行列、射影行列を描画する前に導きます。
		/// カメラは DrawEvent を持つ sceneGraphManager に接続して同じノードの dagTree で
		/// 管理してもかまいません。ただしカメラは指定された CurrentCamera をレンダリングされます。
		/// カメラ プロジェクション を取得します。
		/// </summary>
		public Matrix4 Projection{
			get { return projection; }
		}

		/// <summary>
		/// 射影の方式を Pespective にするか Orthogonal にするか選択できます
		/// </summary>
		public CameraMode Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		public override void Update (GameTime gameTime)
		{
			lookAt = Matrix4.LookAt (Position, target, up);
			switch (mode)
			{
			case CameraMode.Ortho:
				// The orthographic volume is centered on the view axis: Width 960 and Height 544
				// give x from -480 to 480 and y from -272 to 272.
				projection = Matrix4.Ortho (-width / 2, width / 2, -height / 2, height / 2, nearClip, farClip);
				break;
			case CameraMode.Perspective:
				projection = Matrix4.Perspective (fovy, aspect, nearClip, farClip);
				break;
			// Any other mode value throws, so a new CameraMode member needs its own case here.
			default:
				// 作られたまま追加変更されない限りはエラー
				throw new System.Exception ();
			}
			base.Update (gameTime);
		}
	}
}
