/*
 * Wraps a GraphicsContext for drawing. It holds a logical view size that SetViewport maps onto the
 * display, clears buffers from byte colors, and swaps buffers in EndScene. It also draws from the
 * last vertex buffer set, binding that buffer's declared elements to the current shader's
 * attributes before each draw. SetVertexBuffer must therefore be called before DrawPrimitive or
 * DrawIndexedPrimitive.
 */
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

namespace Hound.Graphics
{
	/// <summary>
	/// グラフィクスデバイス
	/// </summary>
	public partial class GraphicsDevice : IDisposable
	{
		/// <summary>PlayStationMobile版のGraphicsContext</summary>
		private GraphicsContext context;

		/// <summary>RenderState</summary>
		private RenderState renderState;

		/// <summary>最後にセットされたバーテックスバッファ</summary>
		private VertexBuffer lastVertexBuffer;

		#region VIEWPORT_CONVERT
		private int viewwidth;
		private int viewheight;
		#endregion

		#region CONTEXT

		/// <summary>PlayStationMobile版のGraphicsContext</summary>
		public GraphicsContext Context { get { return context; } }

		/// <summary>RenderState</summary>
		public RenderState RenderState { get { return renderState; } set { renderState = value; } }

		#endregion

		#region DISPLAY

		/// <summary>ディスプレイの幅</summary>
		public int DisplayWidth { get { return context.Screen.Rectangle.Width; } }

		/// <summary>ディスプレイの高さ</summary>
		public int DisplayHeight { get { return context.Screen.Rectangle.Height; } }

		#endregion

		#region VIEW

		public int ViewWidth { get { return viewwidth; } }
		public int ViewHeight { get { return viewheight; } }

		/// <summary>
		/// The ratio of display pixels to view units on each axis; a 480-wide view on a 960-wide
		/// display gives 2. A zero view size yields an infinite ratio.
		/// </summary>
		public Vector2 ViewDensity
		{
			get
			{
				var width = (float)this.DisplayWidth / (float)this.ViewWidth;
				var height = (float)this.DisplayHeight / (float)this.ViewHeight;

				return new Vector2(width, height);
			}
		}

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GraphicsDevice()
		{
			this.context = new GraphicsContext();
			// Created after the context because RenderState reads and writes the context directly,
			// and the defaults set below depend on it.
			this.renderState = new RenderState(this);

			// 既定値設定
			this.renderState.CullMode = CullMode.CW;
			this.renderState.ZEnabled = true;
			this.renderState.ZWriteEnabled = true;
			this.renderState.ZFunc = CompFunc.LessEqual;

			// Until SetViewport is called, the view size equals the display size, so ViewDensity
			// is (1, 1).
			viewwidth = DisplayWidth;
			viewheight = DisplayHeight;
		}

		#endregion

		#region FUNCTION

		/// <summary>
		/// ビューポートを設定する。
		/// </summary>
		public void SetViewport(ImageRect gameview, ViewType viewtype)
		{
			viewwidth = gameview.Width;
			viewheight = gameview.Height;

			// The view size above is updated for every viewtype, but the context viewport changes
			// only for the three types handled here.
			if (viewtype == ViewType.NoStretch)
			{
				//指定の描画領域
				this.context.SetViewport(gameview.X, DisplayHeight - gameview.Height - gameview.Y, gameview.Width, gameview.Height);
			}
			else if (viewtype == ViewType.FullScreen)
			{
				//指定の描画領域
				this.context.SetViewport(0, 0, DisplayWidth, DisplayHeight);
			}
			else if(viewtype == ViewType.AspectInside)
			{
				//手狭なディスプレイサイズに合わせるようにゲーム画面を拡大縮小する
				var viewaspect = (float)gameview.Width / (float)gameview.Height;
				var displayaspect = (float)DisplayWidth / (float)DisplayHeight;
					
				// A stretch below 1 means the display is relatively taller than the view, so the
				// viewport keeps the full width and is letterboxed vertically. Otherwise it keeps
				// the full height and is pillarboxed.
				var stretch = displayaspect / viewaspect;
				var displaypos = 0;
				if (stretch < 1.0f)
				{
					displaypos = DisplayHeight - (int)(DisplayHeight * stretch);
					this.context.SetViewport(0, displaypos / 2, DisplayWidth, (int)(DisplayHeight * stretch));
				}
				else
				{
					stretch = 1 / stretch;
					displaypos = DisplayWidth - (int)(DisplayWidth * stretch);
					// For example, a 960x544 display with a 4:3 view gives a stretch of 1.32,
					// inverted to 0.756. That makes the width 725 and the x offset 235 / 2 = 117.
					this.context.SetViewport(displaypos / 2, 0, (int)(DisplayWidth * stretch), DisplayHeight);
				}
			}
		}

		/// <summary>
		/// 解放。
		/// </summary>
		public void Dispose()
		{
		}
		#endregion

		#region CLEAR

		/// <summary>
		/// クリアする
		/// </summary>
		/// <param name="options">どの領域をクリアするか</param>
		/// <param name="color">ターゲットをクリアする色</param>
		/// <param name="depth">深度バッファをクリアする深度値</param>
		public void Clear(ClearOptions options, Color color, float depth)
		{
			ClearMask mask = 0;
			// Each flag sets its own clear value and mask bit. If neither flag is set, Clear is
			// called with an empty mask.
			if ((options & ClearOptions.Target) != 0)
			{
				mask |= ClearMask.Color;
				// Byte channels 0 to 255 are scaled to 0 to 1; for example, 128 becomes 0.502.
				this.context.SetClearColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
			}
			if ((options & ClearOptions.DepthBuffer) != 0)
			{
				mask |= ClearMask.Depth;
				this.context.SetClearDepth(depth);
			}
			this.context.Clear(mask);
		}

		/// <summary>
		/// バックバッファとZバッファを与えられた色と値でクリアーする
		/// </summary>
		/// <param name="color">色</param>
		/// <param name="depth">Z値</param>
		public void Clear(Color color, float depth)
		{
			ClearMask mask = 0;

			mask |= ClearMask.Color;
			this.context.SetClearColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);

			mask |= ClearMask.Depth;
			this.context.SetClearDepth(depth);

			this.context.Clear(mask);
		}

		/// <summary>
		/// バックバッファを指定の色でクリアする
		/// </summary>
		/// <param name="color">色</param>
		public void Clear(Color color)
		{
			this.context.SetClearColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
			this.context.Clear();
		}
		#endregion

		#region SCENE

		/// <summary>
		/// 描画関連ステートの状態を確認し、シーンを開始できる
		/// 描画プリミティブをセットする前に呼ぶ
		/// </summary>
		public void BeginScene()
		{
		}

		/// <summary>
		/// シーンオブジェクトを描画して、バックバッファをフロントバッファに送る
		/// </summary>
		public void EndScene()
		{
			// バックバッファの描画をフロントバッファに送る
			this.context.SwapBuffers();
		}

		#endregion

		#region SETVERTEX

		/// <summary>
		/// 頂点バッファをストリームにセットする。
		/// </summary>
		/// <param name="vertexBuffer"></param>
		public void SetVertexBuffer(VertexBuffer vertexBuffer)
		{
			// Kept so AttachAttribute can read this buffer's declaration; only stream 0 is ever
			// set.
			this.lastVertexBuffer = vertexBuffer;
			this.context.SetVertexBuffer(0, vertexBuffer.Buffer);
		}
		#endregion

		#region PRIMITIVE

		/// <summary>
		/// プリミティブを描画
		/// </summary>
		/// <param name="primitiveType">作る図形</param>
		/// <param name="primitiveCount">プリミティブの個数</param>
		public void DrawPrimitive(PrimitiveType primitiveType, int primitiveCount)
		{
			// attributeをひっつける
			this.AttachAttribute();

			// 呼び出し
			DrawMode mode; int count;
			// The draw mode and vertex count come from CalculatePrimitiveParameter, defined in
			// another part of this class.
			this.CalculatePrimitiveParameter(primitiveType, primitiveCount, out mode, out count);
			
			this.context.DrawArrays(mode, 0, count);
		}

		/// <summary>
		/// インデックスバッファに指定されている頂点を使用し、複数のプリミティブを描画する
		/// </summary>
		/// <param name="primitiveType">図形の種類</param>
		/// <param name="first">インデックスバッファの開始位置</param>
		/// <param name="primitiveCount">図形の個数</param>
		public void DrawIndexedPrimitive(PrimitiveType primitiveType, int first, int primitiveCount)
		{
			// attributeをひっつける
			this.AttachAttribute();

			// 呼び出し
			DrawMode mode; int count;
			this.CalculatePrimitiveParameter(primitiveType, primitiveCount, out mode, out count);
			
			// first is passed straight to DrawArrays as its starting position.
			this.context.DrawArrays(mode, first, count);
		}

		/// <summary>
		/// 必須属性をattachする
		/// </summary>
		private void AttachAttribute()
		{
			ShaderProgram program = this.context.GetShaderProgram();
			int attributeIndex = 0;

			// Each element is bound to the attribute index equal to its position in the
			// declaration. The declaration is read from the last buffer given to SetVertexBuffer.
			foreach (VertexElement element in this.lastVertexBuffer.Declaration.Elements)
			{
				switch (element.Usage)
				{
					// Position and color are bound without checking that the shader declares them;
					// the other usages are bound only when FindAttribute finds the name.
					case VertexElementUsage.Position: { program.SetAttributeBinding(attributeIndex, "position"); break; }
					case VertexElementUsage.Normal:
						{
							// なかったら何もしない
							if (program.FindAttribute("normal") != -1)
							{
								program.SetAttributeBinding(attributeIndex, "normal");
							}
							break;
						}
					// The usage index is appended to the name, so UsageIndex 0 binds "color0" and
					// UsageIndex 1 binds "color1".
					case VertexElementUsage.Color: { program.SetAttributeBinding(attributeIndex, "color" + element.UsageIndex); break; }
					case VertexElementUsage.TextureCoordinate:
						{
							// なかったら何もしない
							if (program.FindAttribute("texcoord" + element.UsageIndex) != -1)
							{
								program.SetAttributeBinding(attributeIndex, "texcoord" + element.UsageIndex);
							}
							break;
						}
					case VertexElementUsage.BlendWeight:
						{
							// なかったら何もしない
							if (program.FindAttribute("blendweight") != -1)
							{
								program.SetAttributeBinding(attributeIndex, "blendweight");
							}
							break;
						}
					case VertexElementUsage.BlendIndices:
						{
							// なかったら何もしない
							if (program.FindAttribute("blendindices") != -1)
							{
								program.SetAttributeBinding(attributeIndex, "blendindices");
							}
							break;
						}
					// Any usage not listed here stops the draw with NotSupportedException.
					default: throw new NotSupportedException();
				}

				// The index advances even when nothing was bound, so later elements keep their
				// declaration positions.
				attributeIndex++;
			}
		}
		#endregion
	}
}
