// Stand-in for the PlayStation Mobile SDK: the graphics context
// (Sce.PlayStation.Core.Graphics.GraphicsContext). It keeps the state that the Get* methods report
// back; draw calls and SwapBuffers do nothing, ReadPixels reads zeros, and clear values, textures and
// vertex buffers are not kept.
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public class GraphicsContext : IDisposable
	{
		internal const int ScreenWidth = 960;
		internal const int ScreenHeight = 544;
		private const int TextureUnitCount = 8;
		private const int VertexBufferCount = 4;

		private readonly FrameBuffer screen = new FrameBuffer( ScreenWidth, ScreenHeight, PixelFormat.Rgba );
		private FrameBuffer frameBuffer;
		private ImageRect viewport = new ImageRect( 0, 0, ScreenWidth, ScreenHeight );
		private ImageRect scissor = new ImageRect( 0, 0, ScreenWidth, ScreenHeight );
		private EnableMode enabled;
		private BlendFunc blendFunc = new BlendFunc( BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.Zero );
		private DepthFunc depthFunc = new DepthFunc( DepthFuncMode.Less, true );
		private CullFace cullFace = new CullFace( CullFaceMode.Back, CullFaceDirection.CCW );
		private ShaderProgram shaderProgram;

		public GraphicsContext()
		{
			frameBuffer = screen;
		}

		/// <summary>
		/// The display: a 960x544 Rgba frame buffer.
		/// </summary>
		public FrameBuffer Screen
		{
			get { return screen; }
		}

		public void Dispose()
		{
		}

		#region Frame buffer, viewport, scissor

		/// <summary>
		/// Sets the render target; null selects the screen.
		/// </summary>
		public void SetFrameBuffer( FrameBuffer buffer )
		{
			frameBuffer = buffer ?? screen;
		}

		public FrameBuffer GetFrameBuffer()
		{
			return frameBuffer;
		}

		public void SetViewport( int x, int y, int w, int h )
		{
			viewport = new ImageRect( x, y, w, h );
		}

		public void SetViewport( ImageRect rect )
		{
			viewport = rect;
		}

		public ImageRect GetViewport()
		{
			return viewport;
		}

		public void SetScissor( ImageRect rect )
		{
			scissor = rect;
		}

		public ImageRect GetScissor()
		{
			return scissor;
		}

		#endregion

		#region Enables and render state

		public void Enable( EnableMode mode, bool status )
		{
			if ( status )
			{
				enabled |= mode;
			}
			else
			{
				enabled &= ~mode;
			}
		}

		/// <summary>
		/// True when every mode in the argument is enabled.
		/// </summary>
		public bool IsEnabled( EnableMode mode )
		{
			return ( enabled & mode ) == mode;
		}

		public void SetBlendFunc( BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor )
		{
			blendFunc = new BlendFunc( mode, srcFactor, dstFactor );
		}

		public BlendFunc GetBlendFunc()
		{
			return blendFunc;
		}

		public void SetDepthFunc( DepthFunc func )
		{
			depthFunc = func;
		}

		public DepthFunc GetDepthFunc()
		{
			return depthFunc;
		}

		public void SetCullFace( CullFace face )
		{
			cullFace = face;
		}

		public CullFace GetCullFace()
		{
			return cullFace;
		}

		public void SetClearColor( float r, float g, float b, float a )
		{
		}

		public void SetClearDepth( float depth )
		{
		}

		#endregion

		#region Shader, textures, vertices

		public void SetShaderProgram( ShaderProgram program )
		{
			shaderProgram = program;
		}

		public ShaderProgram GetShaderProgram()
		{
			return shaderProgram;
		}

		public void SetTexture( int index, Texture texture )
		{
			CheckIndex( index, TextureUnitCount );
		}

		public void SetVertexBuffer( int index, VertexBuffer buffer )
		{
			CheckIndex( index, VertexBufferCount );
		}

		#endregion

		#region Drawing (no effect)

		public void Clear()
		{
		}

		public void Clear( ClearMask mask )
		{
		}

		public void DrawArrays( DrawMode mode, int first, int count )
		{
		}

		public void SwapBuffers()
		{
		}

		/// <summary>
		/// Fills the requested w x h pixels of the buffer with zeros (nothing is ever drawn).
		/// </summary>
		public void ReadPixels( byte[] pixels, PixelFormat format, int sx, int sy, int sw, int sh )
		{
			if ( pixels == null )
			{
				throw new ArgumentNullException( nameof( pixels ) );
			}
			int length = Math.Min( pixels.Length, Math.Max( sw, 0 ) * Math.Max( sh, 0 ) * PixelBuffer.BytesPerPixel( format ) );
			Array.Clear( pixels, 0, length );
		}

		#endregion

		private static void CheckIndex( int index, int count )
		{
			if ( index < 0 || index >= count )
			{
				throw new ArgumentOutOfRangeException( nameof( index ) );
			}
		}
	}
}
