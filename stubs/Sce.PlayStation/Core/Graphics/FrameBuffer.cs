// Stand-in for the PlayStation Mobile SDK: frame buffer (Sce.PlayStation.Core.Graphics.FrameBuffer).
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public class FrameBuffer : IDisposable
	{
		private readonly bool isScreen;
		private readonly int screenWidth;
		private readonly int screenHeight;
		private readonly PixelFormat screenFormat;
		private RenderTarget colorTarget;
		private bool hasColorTarget;
		private DepthBuffer depthTarget;

		public FrameBuffer()
		{
		}

		/// <summary>
		/// The screen of a graphics context.
		/// </summary>
		internal FrameBuffer( int width, int height, PixelFormat colorFormat )
		{
			isScreen = true;
			screenWidth = width;
			screenHeight = height;
			screenFormat = colorFormat;
		}

		/// <summary>
		/// Width of the colour target (at its level), else of the depth target, else 0.
		/// </summary>
		public int Width
		{
			get
			{
				if ( isScreen )
				{
					return screenWidth;
				}
				if ( hasColorTarget && colorTarget.Texture != null )
				{
					return Math.Max( colorTarget.Texture.Width >> colorTarget.Level, 1 );
				}
				return ( depthTarget != null ) ? depthTarget.Width : 0;
			}
		}

		/// <summary>
		/// Height of the colour target (at its level), else of the depth target, else 0.
		/// </summary>
		public int Height
		{
			get
			{
				if ( isScreen )
				{
					return screenHeight;
				}
				if ( hasColorTarget && colorTarget.Texture != null )
				{
					return Math.Max( colorTarget.Texture.Height >> colorTarget.Level, 1 );
				}
				return ( depthTarget != null ) ? depthTarget.Height : 0;
			}
		}

		/// <summary>
		/// (0, 0, Width, Height).
		/// </summary>
		public ImageRect Rectangle
		{
			get { return new ImageRect( 0, 0, Width, Height ); }
		}

		/// <summary>
		/// The pixel format of the colour target; None when there is none.
		/// </summary>
		public PixelFormat ColorFormat
		{
			get
			{
				if ( isScreen )
				{
					return screenFormat;
				}
				return ( hasColorTarget && colorTarget.Texture != null ) ? colorTarget.Texture.Format : PixelFormat.None;
			}
		}

		public void SetColorTarget( RenderTarget target )
		{
			CheckNotScreen();
			colorTarget = target;
			hasColorTarget = true;
		}

		public void SetDepthTarget( DepthBuffer target )
		{
			CheckNotScreen();
			depthTarget = target;
		}

		public void Dispose()
		{
		}

		private void CheckNotScreen()
		{
			if ( isScreen )
			{
				throw new InvalidOperationException( "The screen's targets cannot be changed" );
			}
		}
	}
}
