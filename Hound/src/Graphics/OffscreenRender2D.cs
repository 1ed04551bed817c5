/*
 * Renders 2D drawing into an offscreen texture. Reset, or a sized constructor, builds a color
 * texture (optionally padded to power-of-two size) and a depth buffer, attaches both to a
 * framebuffer, and makes an orthographic matrix for the requested size. Begin saves the device's
 * framebuffer, viewport, scissor and cull mode and redirects drawing to the offscreen buffer, and
 * End restores them. GetTarget hands out the texture, and ResolveImage reads pixels back only
 * between Begin and End. m_State marks rendering in progress and makes Dispose, and therefore
 * Reset, throw during it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Hound.Graphics
{
	/// <summary>
	/// Simple OffscreenRenderer
	/// </summary>
	public class OffscreenRender2D : IDisposable
	{
		// Render target
		private FrameBuffer m_Buffer = null;
		private Texture2D m_Texture = null;
		private ImageRect m_Viewport;

		// 2D Projection Matrix
		private Matrix4 m_Transform;
		
		// Result information
		private int m_Width;
		private int m_Height;
		/// <summary>
		/// 1 between Begin and End, 0 otherwise.
		/// </summary>
		private int m_State;

		// Device state
		private GraphicsDevice m_Device = null;
		/// <summary>
		/// Device state saved by Begin and put back by End.
		/// </summary>
		private FrameBuffer m_DeviceBuffer = null;
		private ImageRect m_DeviceRect;
		private ImageRect m_DeviceScissor;
		private CullMode m_DeviceCulling;

		// -------------------- Variable interface--------------------

		/// <summary>
		/// 結果取得
		/// </summary>
		public Texture2D GetTarget()
		{
			return m_Texture;
		}

		/// <summary>
		/// 変換行列取得
		/// </summary>
		public Matrix4 GetTransform()
		{
			return m_Transform;
		}

		// -------------------- Standard interface--------------------
		/// <summary>
		/// 幅
		/// </summary>
		public int Width
		{
			get
			{
				// Reports the requested width, not the padded texture width, and 0 when no texture
				// exists.
				if( m_Texture == null ) return 0;
				return m_Width;
			}
		}

		/// <summary>
		/// 高さ
		/// </summary>
		public int Height
		{
			get
			{
				if( m_Texture == null ) return 0;
				return m_Height;
			}
		}

		/// <summary>
		/// コンストラクション
		/// </summary>
		public OffscreenRender2D()
		{
		}

		/// <summary>
		/// コンストラクション
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		public OffscreenRender2D( int width, int height )
		{
			Reset( width, height );
		}

		/// <summary>
		/// コンストラクション
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		/// <param name="colorformat">カラーフォーマット</param>
		/// <param name="depthformat">デプスフォーマット</param>
		/// <param name="poweroftwo">2 のべき乗フラグ</param>
		public OffscreenRender2D( int width, int height, PixelFormat colorformat, PixelFormat depthformat, bool poweroftwo )
		{
			Reset( width, height, colorformat, depthformat, poweroftwo );
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~OffscreenRender2D()
		{
			// The exception is caught and logged because Dispose throws if the object is finalized
			// between Begin and End.
			try
			{
				Dispose();
			}
			catch( Exception e )
			{
				Console.WriteLine( e );
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			if ( m_State != 0 )
			{
				throw new Exception( "OffscreenRenderer : frameBuffer begin rendering" );
			}
			
			m_Width = 0;
			m_Height = 0;
			
			if( m_Texture != null )
			{
				m_Texture.Dispose();
			}

			if( m_Buffer != null )
			{
				m_Buffer.Dispose();
			}
			
			m_Texture = null;
			m_Buffer = null;
			
			m_Device = null;
			m_DeviceBuffer = null;
		}

		/// <summary>
		/// リセット(標準)
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		public void Reset( int width, int height )
		{
			Reset( width, height, PixelFormat.Rgba, PixelFormat.Depth24Stencil8, true );
		}

		/// <summary>
		/// リセット(拡張)
		/// </summary>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		/// <param name="colorformat">カラーフォーマット</param>
		/// <param name="depthformat">デプスフォーマット</param>
		/// <param name="poweroftwo">2の累乗フラグ</param>
		public void Reset( int width, int height, PixelFormat colorformat, PixelFormat depthformat, bool poweroftwo )
		{
			// release
			Dispose();
			
			// Reset disposes the previous targets first, so calling it between Begin and End
			// throws.
			m_Width = width;
			m_Height = height;

			// for texture size.
			int tw = ( poweroftwo ) ? PowerOfTwo.Upper( width ) : width;
			int th = ( poweroftwo ) ? PowerOfTwo.Upper( height ) : height;

			// create target
			m_Texture = new Texture2D( tw, th, false, colorformat, PixelBufferOption.Renderable );
			m_Buffer  = new FrameBuffer();

			RenderTarget  colorTarget = new RenderTarget( m_Texture, 0 );
			m_Buffer.SetColorTarget( colorTarget );

			DepthBuffer depthTarget = new DepthBuffer( tw, th, depthformat );
			m_Buffer.SetDepthTarget( depthTarget );
			
			m_Viewport = new ImageRect( 0, 0, width, height );
			// Maps x from 0 to width and y from 0 to height, with y = 0 at the bottom edge.
			m_Transform = Matrix4.Ortho( 0.0f, width, 0.0f, height, 0.0f, -1.0f );
		}

		/// <summary>
		/// レンダリング開始
		/// </summary>
		/// <param name="graphics">グラフィックスデバイス</param>
		public void Begin( GraphicsDevice graphics )
		{
			// Does nothing before Reset has created the buffer.
			if ( m_Buffer == null ) return;

			m_State = 1;

			// current state
			m_Device = graphics;
			m_DeviceBuffer = graphics.Context.GetFrameBuffer();
			m_DeviceRect = graphics.Context.GetViewport();
			m_DeviceScissor = graphics.Context.GetScissor();
			m_DeviceCulling = graphics.RenderState.CullMode;

			m_Device.Context.SetFrameBuffer( m_Buffer );
			m_Device.Context.SetViewport( m_Viewport );
			m_Device.Context.SetScissor( m_Viewport );
			// Culling is switched off so 2D quads draw whatever their winding.
			m_Device.RenderState.CullMode = CullMode.None;
		}

		/// <summary>
		/// レンダリング終了
		/// </summary>
		public void End()
		{
			if( m_Buffer == null ) return;

			m_State = 0;
			
			m_Device.Context.SetFrameBuffer( m_DeviceBuffer );
			m_Device.Context.SetViewport( m_DeviceRect );
			m_Device.Context.SetScissor( m_DeviceScissor );
			m_Device.RenderState.CullMode = m_DeviceCulling;

			// Clearing m_Device makes ResolveImage return null after End.
			m_Device = null;
			m_DeviceBuffer = null;
		}

		/// <summary>
		/// イメージに変換
		/// </summary>
		/// <returns>変換に成功した場合は Image、失敗は null</returns>
		public Image ResolveImage()
		{
			if( m_Device == null ) return null;

			int w = m_Width;
			int h= m_Height;

			// Reads the format of the bound framebuffer, which is the offscreen one during Begin
			// and End; only RGBA is read back, and other formats return null.
			PixelFormat colorformat = m_Device.Context.GetFrameBuffer().ColorFormat;

			if ( colorformat == PixelFormat.Rgba )
			{
				byte[] pixel = new byte[ w * h * 4 ];
				// Four bytes per pixel: 300x200 needs 240000 bytes.
				m_Device.Context.ReadPixels( pixel, PixelFormat.Rgba, 0, 0, w, h );
				return new Image( ImageMode.Rgba, new ImageSize( w, h ), pixel );
			}

			return null;
		}
	}
}
