using Sce =Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
	/// <summary>
	/// 描画ステート
	/// </summary>
	public class RenderState
	{
		#region DATAOBJECT
		private GraphicsDevice graphicsDevice;
		#endregion

		#region ZBUFFER
		/// <summary>
		/// Indexed by the CompFunc value, so entry order must follow CompFunc's numeric values.
		/// </summary>
		private static readonly Sce.DepthFuncMode[] ZFuncHoundToPsm = {
			Sce.DepthFuncMode.Always,
			Sce.DepthFuncMode.Less,
			Sce.DepthFuncMode.Equal,
			Sce.DepthFuncMode.LessEqual,
			Sce.DepthFuncMode.Greater,
			Sce.DepthFuncMode.NotEqual,
			Sce.DepthFuncMode.GreaterEqual,
			Sce.DepthFuncMode.Never
		};

		/// <summary>
		/// Indexed by the DepthFuncMode value, so entry order must follow DepthFuncMode's numeric
		/// values.
		/// </summary>
		private static readonly CompFunc[] ZFuncPsmToHound = {
			CompFunc.Always,
			CompFunc.Never,
			CompFunc.Equal,
			CompFunc.NotEqual,
			CompFunc.Less,
			CompFunc.Greater,
			CompFunc.LessEqual,
			CompFunc.GreaterEqual
		};

		/// <summary>
		/// Zバッファー
		/// </summary>
		public bool ZEnabled
		{
			get { return this.graphicsDevice.Context.IsEnabled(Sce.EnableMode.DepthTest); }
			set { this.graphicsDevice.Context.Enable(Sce.EnableMode.DepthTest, value); }
		}

		/// <summary>
		/// Zバッファー書き込み
		/// </summary>
		public bool ZWriteEnabled
		{
			get { return this.graphicsDevice.Context.GetDepthFunc().WriteMask; }
			set {
				// Read, change, write back, so the depth mode is kept when only the write mask
				// changes.
				var depthfunc = this.graphicsDevice.Context.GetDepthFunc();
				depthfunc.WriteMask = value;

				this.graphicsDevice.Context.SetDepthFunc(depthfunc);
			}
		}

		/// <summary>
		/// Zバッファー動作
		/// </summary>
		public CompFunc ZFunc
		{
			get { return ZFuncPsmToHound[(byte)this.graphicsDevice.Context.GetDepthFunc().Mode]; }
			set {
				// Keeps the current write mask and replaces only the mode.
				var depthfunc = this.graphicsDevice.Context.GetDepthFunc();
				depthfunc.Mode = ZFuncHoundToPsm[(int)value];
				
				this.graphicsDevice.Context.SetDepthFunc(depthfunc);
			}
		}

		#endregion

		#region DRAWSIDE
		/// <summary>
		/// Indexed by the CullMode value; the None entry is still written, but culling is disabled
		/// by the setter.
		/// </summary>
		private static readonly Sce.CullFaceMode[] CullFaceModeHoundToPsm = {
			Sce.CullFaceMode.None,
			Sce.CullFaceMode.Back,
			Sce.CullFaceMode.Back
		};
		private static readonly Sce.CullFaceDirection[] CullFaceDirectionHoundToPsm = {
			Sce.CullFaceDirection.CW,
			Sce.CullFaceDirection.CCW,
			Sce.CullFaceDirection.CW
		};
		/// <summary>
		/// Indexed by the CullFaceDirection value that the context reports.
		/// </summary>
		private static readonly CullMode[] CullModePsmToHound = {
			CullMode.CCW,
			CullMode.CW,
		};


		/// <summary>
		/// 描画される面をしめす
		/// </summary>
		public CullMode CullMode
		{
			get {
				// Culling disabled always reads as None, whatever face and direction are stored.
				if (!this.graphicsDevice.Context.IsEnabled(Sce.EnableMode.CullFace))
				{
					return CullMode.None;
				}
				var cullface = this.graphicsDevice.Context.GetCullFace();
				// Only Back culling is mapped; any other mode set directly on the context throws
				// here.
				if (cullface.Mode != Sce.CullFaceMode.Back) { throw new System.Exception("想定されないカリングモードが設定されています。"); }

				return CullModePsmToHound[(int)cullface.Direction];
			}
			set {
				this.graphicsDevice.Context.Enable(Sce.EnableMode.CullFace, value != CullMode.None);
				var cullface = new Sce.CullFace(
					CullFaceModeHoundToPsm[(int)value],			// 裏面カリングを行う
					CullFaceDirectionHoundToPsm[(int)value]		// ハウンドは左手系に設定してある
					);

				this.graphicsDevice.Context.SetCullFace(cullface);
			}
		}
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RenderState(GraphicsDevice graphicsDevice)
		{
			// Nothing is cached; every property reads or writes the device's context directly.
			this.graphicsDevice = graphicsDevice;
		}
	}
}
