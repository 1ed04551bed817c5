/*
 * Exposes the depth and culling settings of the device's GraphicsContext as properties. It
 * translates between Hound's CompFunc and CullMode values and the platform's enums through static
 * tables indexed by numeric enum value. Apart from the device reference it keeps no state, so
 * every get reads the context and every set writes it.
 */
using PsmGraphics =Sce.PlayStation.Core.Graphics;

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
		/// Indexed by (int)CompFunc: entry i is the depth mode used for the CompFunc whose value is
		/// i. Reordering either enum or this table changes the mapping.
		/// </summary>
		private static readonly PsmGraphics.DepthFuncMode[] ZFuncHoundToPsm = {
			PsmGraphics.DepthFuncMode.Never,
			PsmGraphics.DepthFuncMode.Less,
			PsmGraphics.DepthFuncMode.Equal,
			PsmGraphics.DepthFuncMode.LessEqual,
			PsmGraphics.DepthFuncMode.Greater,
			PsmGraphics.DepthFuncMode.NotEqual,
			PsmGraphics.DepthFuncMode.GreaterEqual,
			PsmGraphics.DepthFuncMode.Always
		};

		/// <summary>
		/// Indexed by the numeric value of the context's DepthFuncMode when ZFunc is read.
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
			get { return this.graphicsDevice.Context.IsEnabled(PsmGraphics.EnableMode.DepthTest); }
			set { this.graphicsDevice.Context.Enable(PsmGraphics.EnableMode.DepthTest, value); }
		}

		/// <summary>
		/// Zバッファー書き込み
		/// </summary>
		public bool ZWriteEnabled
		{
			get { return this.graphicsDevice.Context.GetDepthFunc().WriteMask; }
			set {
				// Reads the current depth function so its mode is kept while only the write mask
				// changes, then writes it back.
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
				var depthfunc = this.graphicsDevice.Context.GetDepthFunc();
				// A CompFunc value outside the table's eight entries throws
				// IndexOutOfRangeException.
				depthfunc.Mode = ZFuncHoundToPsm[(int)value];
				
				this.graphicsDevice.Context.SetDepthFunc(depthfunc);
			}
		}

		#endregion

		#region DRAWSIDE
		/// <summary>
		/// Both setter tables are indexed by (int)CullMode, so each CullMode value picks one face
		/// mode and one direction.
		/// </summary>
		private static readonly PsmGraphics.CullFaceMode[] CullFaceModeHoundToPsm = {
			PsmGraphics.CullFaceMode.None,
			PsmGraphics.CullFaceMode.Back,
			PsmGraphics.CullFaceMode.Back
		};
		private static readonly PsmGraphics.CullFaceDirection[] CullFaceDirectionHoundToPsm = {
			PsmGraphics.CullFaceDirection.CW,
			PsmGraphics.CullFaceDirection.CCW,
			PsmGraphics.CullFaceDirection.CW
		};
		/// <summary>
		/// Used by the getter, indexed by the numeric value of the context's cull direction. Only
		/// two entries exist.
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
				// A disabled cull face reads back as None whatever face mode is stored.
				if (!this.graphicsDevice.Context.IsEnabled(PsmGraphics.EnableMode.CullFace))
				{
					return CullMode.None;
				}
				var cullface = this.graphicsDevice.Context.GetCullFace();
				// Any face mode other than Back is rejected, because every enabled setting made
				// through the setter uses Back.
				if (cullface.Mode != PsmGraphics.CullFaceMode.Back) { throw new System.Exception("想定されないカリングモードが設定されています。"); }

				return CullModePsmToHound[(int)cullface.Direction];
			}
			set {
				// Culling is switched on for every value except None, and the face and direction
				// are written in every case.
				this.graphicsDevice.Context.Enable(PsmGraphics.EnableMode.CullFace, value != CullMode.None);
				var cullface = new PsmGraphics.CullFace(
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
			// Properties reach the context through the device on each call, so the device's
			// context must exist before any property is used.
			this.graphicsDevice = graphicsDevice;
		}
	}
}
